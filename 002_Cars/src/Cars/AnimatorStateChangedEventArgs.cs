/*
 * Carries the AnimatorStateInfo of a state that was entered or exited, so handlers can compare its
 * short name hash.
 */
using System;
using ModulePresentationV2;
using UnityEngine;

namespace Cars
{
    namespace AnimatorUtilities
    {
        public class AnimatorStateChangedEventArgs : EventArgs
        {
            public AnimatorStateChangedEventArgs (AnimatorStateInfo stateInfo)
            {
                StateInfo = stateInfo;
            }

            public AnimatorStateInfo StateInfo { get; set; }
        }   
    }

}
