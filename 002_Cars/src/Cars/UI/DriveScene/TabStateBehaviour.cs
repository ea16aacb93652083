/*
 * One tab of a tab group, linked to a Unity Toggle and an animator control. A static field holds
 * the tab that is on, so turning one tab on first turns off the one before it. Toggle changes made
 * by the user are routed to TurnOn or TurnOff, and both methods raise an event that other
 * controllers listen to.
 */
using Cars.AnimatorUtilities;
using Cars.UI.States;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Cars.UI.DriveScene {
    public class TabStateBehaviour : AbstractUIStateBehaviour {
        [SerializeField]
        private Toggle _toggleButton;
        [SerializeField]
        private ToggleOnAnimatorBehaviour _animatorControl;

        public event EventHandler<EventArgs> TurnedOn;
        public event EventHandler<EventArgs> TurnedOff;

        /// <summary>
        /// Static, so it is shared by every TabStateBehaviour in the scene, not by one group only.
        /// </summary>
        private static TabStateBehaviour _activeTabState;

        public Toggle Toggle {
            get {
                return _toggleButton;
            }
        }

        // Use this for initialization
        void Start() {
            _toggleButton.onValueChanged.AddListener(Handle_ToggleValueChange);
        }

        private void Handle_ToggleValueChange(bool arg0) {
            if(arg0) {
                TurnOn();
            } else {
                TurnOff();
            }
        }

        public override void TurnOn() {
            if(_activeTabState != null && _activeTabState != this) {
                _activeTabState.TurnOff();
            }
            // Setting isOn keeps the toggle's look in step when TurnOn is called from code instead
            // of by a click.
            _toggleButton.isOn = true;
            _activeTabState = this;
            _animatorControl.TurnOn();
            TurnedOn.Raise(this, EventArgs.Empty);
            _activeTabState = this;
        }

        /// <summary>
        /// Does not clear the static active tab, so it still refers to this tab after it is turned
        /// off.
        /// </summary>
        public override void TurnOff() {
            _toggleButton.isOn = false;
            _animatorControl.TurnOff();
            TurnedOff.Raise(this, EventArgs.Empty);
        }

        public void OnDestroy() {
            if(_toggleButton != null) {
                _toggleButton.onValueChanged.RemoveListener(Handle_ToggleValueChange);
            }
        }
    }
}
