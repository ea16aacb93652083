/*
 * Unity calls OnStateEnter and OnStateExit on this StateMachineBehaviour when a state it sits on
 * is entered or left. Each call raises the matching event with that state's info, which
 * AnimatorStateChangedReporter listens to.
 */
using System;
using ModulePresentationV2;
using UnityEngine;
using Cars;

namespace Cars
{
    namespace AnimatorUtilities
    {
        public class ReportStateEnterAndExitStateMachineBehaviour : StateMachineBehaviour, IAnimatorStateChangedReporter
        {
            public event EventHandler<AnimatorStateChangedEventArgs> StateEntered;
            public event EventHandler<AnimatorStateChangedEventArgs> StateExited;

            public override void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
            {
                // A new args object is built per call. The animator and layerIndex are not passed
                // on.
                StateEntered.Raise (this, new AnimatorStateChangedEventArgs (stateInfo));
            }

            public override void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
            {
                StateExited.Raise (this, new AnimatorStateChangedEventArgs (stateInfo));
            }
        }
    }
}
