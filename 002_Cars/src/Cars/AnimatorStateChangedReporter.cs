/*
 * Forwards the enter and exit events of the ReportStateEnterAndExitStateMachineBehaviour instances
 * on an Animator as its own events. The plain class subscribes to those behaviours in its
 * constructor, and UnregisterEvents detaches from the same set. The MonoBehaviour builds one in
 * Awake from the inspector-assigned Animator and re-raises its events with itself as sender.
 * OnDestroy unhooks both layers.
 */
using System;
using ModulePresentationV2;
using UnityEngine;
using Attributes;


namespace Cars
{
    namespace AnimatorUtilities
    {
        public class AnimatorStateChangedReporter : IAnimatorStateChangedReporter
        {
            private Animator _animator;
            private ReportStateEnterAndExitStateMachineBehaviour[] _stateMachineBehaviours;

            public AnimatorStateChangedReporter (Animator animator)
            {
                this._animator = animator;

                // Only the behaviour instances returned at construction are hooked, and
                // UnregisterEvents detaches from this same array.
                _stateMachineBehaviours = _animator.GetBehaviours<ReportStateEnterAndExitStateMachineBehaviour> ();

                foreach (var s in _stateMachineBehaviours) {
                    s.StateEntered += StateMachineBehaviour_StateEntered;
                    s.StateExited += StateMachineBehaviour_StateExited;
                }
            }

            public event EventHandler<AnimatorStateChangedEventArgs> StateEntered;
            public event EventHandler<AnimatorStateChangedEventArgs> StateExited;

            /// <summary>
            /// Replaces only the field. The behaviours found in the constructor stay subscribed.
            /// </summary>
            public Animator Animator {
                set {
                    this._animator = value;                    
                }
            }

            private void StateMachineBehaviour_StateEntered (object sender, AnimatorStateChangedEventArgs e)
            {
                // The sender passed on is this reporter, not the state machine behaviour that
                // fired.
                StateEntered.Raise (this, e);
            }

            private void StateMachineBehaviour_StateExited (object sender, AnimatorStateChangedEventArgs e)
            {
                StateExited.Raise (this, e);
            }

            public void UnregisterEvents ()
            {
                foreach (var s in _stateMachineBehaviours) {
                    s.StateEntered -= StateMachineBehaviour_StateEntered;
                    s.StateExited -= StateMachineBehaviour_StateExited;
                }
            }
        }

        public class AnimatorStateChangedReporterBehaviour : MonoBehaviour, IAnimatorStateChangedReporter
        {
            [SerializeField]
            [Require]
            private Animator _animator;

            public event EventHandler<AnimatorStateChangedEventArgs> StateEntered;
            public event EventHandler<AnimatorStateChangedEventArgs> StateExited;

            private AnimatorStateChangedReporter _stateChangedReporter;

            private void Awake ()
            {
                // Other components subscribe to this behaviour's own events, not to the inner
                // reporter, so they can attach before or after this Awake runs.
                _stateChangedReporter = new AnimatorStateChangedReporter (this._animator);
                _stateChangedReporter.StateEntered += stateChangedReporter_StateEntered;
                _stateChangedReporter.StateExited += stateChangedReporter_StateExited;
            }

            private void stateChangedReporter_StateEntered (object sender, AnimatorStateChangedEventArgs e)
            {
                // With no subscribers the event is null, hence the check before invoking.
                if (StateEntered != null) {
                    StateEntered (this, e);
                }
            }

            private void stateChangedReporter_StateExited (object sender, AnimatorStateChangedEventArgs e)
            {
                if (StateExited != null) {
                    StateExited (this, e);
                }
            }

            private void OnDestroy ()
            {
                // If Awake never ran, there is no inner reporter and nothing to detach.
                if (_stateChangedReporter != null) {
                    _stateChangedReporter.UnregisterEvents ();

                    _stateChangedReporter.StateEntered -= stateChangedReporter_StateEntered;
                    _stateChangedReporter.StateExited -= stateChangedReporter_StateExited;
                }
            }
        }
    }
}
