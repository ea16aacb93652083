/*
 * Drives an animator's on/off toggle by writing one bool parameter, and turns the animator's own
 * state exits into C# events. Start hashes the two configured state names and subscribes to the
 * reporter's StateExited event. TurnOn and TurnOff only write the parameter and leave every
 * transition to the animator controller. Each reported exit is matched by short-name hash: leaving
 * the on state raises TurnedOn, leaving the off state raises TurnedOff, and exits from any other
 * state are ignored.
 */
using Cars;
using System;
using UnityEngine;
using Cars.Animation;
using UnityEngine.UI;

namespace Cars.AnimatorUtilities
{
    /// <summary>
    /// Changes the state of an animator by setting a bool parameter. Most of the work is done in the animator itself
    /// using parameters and transitions. Raises TurnedOn or TurnedOff when the matching state is exited.
    /// </summary>
    [Serializable]
    public class ToggleOnAnimatorBehaviour : MonoBehaviour
    {
        public event EventHandler<EventArgs> TurnedOn;
        public event EventHandler<EventArgs> TurnedOff;

        public Animator Animator
        {
            get { return _animator; }
        }
        [SerializeField]
        private Animator _animator;

        [SerializeField]
        private AnimatorStateChangedReporterBehaviour _stateChangedReporter;

        [SerializeField]
        private string _onToggleParamName;
        [SerializeField]
        private string _turnOnStateName;
        [SerializeField]
        private string _turnOffStateName;

        /// <summary>
        /// These are compared with shortNameHash, which has no layer prefix, so a state name
        /// entered with a layer path would never match.
        /// </summary>
        private int _offStateHash;
        private int _onStateHash;

        void Start()
        {
            _onStateHash = Animator.StringToHash(_turnOnStateName);
            _offStateHash = Animator.StringToHash(_turnOffStateName);
            _stateChangedReporter.StateExited += _stateChangedReporter_StateExited;
        }

        public void TurnOn()
        {
            _animator.SetBool(_onToggleParamName, true);
        }

        public void TurnOff()
        {
            _animator.SetBool(_onToggleParamName, false);
        }

        void _stateChangedReporter_StateExited(object sender, AnimatorStateChangedEventArgs e)
        {
            if (e.StateInfo.shortNameHash == _onStateHash)
            {
                TurnedOn.Raise();
            }
            else if (e.StateInfo.shortNameHash == _offStateHash)
            {
                TurnedOff.Raise();
            }
        }

        void OnDestroy()
        {
            if (_stateChangedReporter != null)
            {
                _stateChangedReporter.StateExited -= _stateChangedReporter_StateExited;
            }
        }
    }
}
