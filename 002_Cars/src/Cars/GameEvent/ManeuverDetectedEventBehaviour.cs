using System;
using UnityEngine;
using Cars.Driving.ManeuverDetectors;
using ModulePresentationV2;

namespace Cars.GameEvent {

    /// <summary>
    /// Listens tot he various ManeuverDetectors in the scene and triggers an event fi the appropriate one was triggered.
    /// </summary>
    public class ManeuverDetectedEventBehaviour : AbstractMonitorBehaviour {
        #region declarations

        /// <summary>
        /// Exposed through ManeuverType; it does not filter which detector events are passed on.
        /// </summary>
        [SerializeField]
        private ManeuverType _maneuverType;

        [SerializeField]
        private AbstractGameEventBehaviour[] _maneuverDetectors;
        #endregion

        #region Properties

        public ManeuverType ManeuverType {
            get { return _maneuverType; }
        }

        #endregion

        #region MonoBehaviour Methods

        /// <summary>
        /// Subscription happens in Start rather than Awake, so the detectors have run their own
        /// Awake first.
        /// </summary>
        private void Start() {
            for (int index = 0; index < _maneuverDetectors.Length; index++) {
                _maneuverDetectors[index].EventTriggered += Handle_ManeuverDetected;
            }
        }

        /// <summary>
        /// When a registered AbstractGameEventBehaviour triggers an event the appropriate event handler is
        /// invoked and we pass it through.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Handle_ManeuverDetected(object sender, EventArgs e) {
            // The incoming sender and arguments are dropped; listeners only learn that one of the
            // detectors fired.
            OnReported(EventArgs.Empty);
        }

        private void OnDestroy() {
            for (int index = 0; index < _maneuverDetectors.Length; index++) {
                // Null entries are skipped because detectors may be destroyed before this object.
                if(_maneuverDetectors[index] != null) {
                    _maneuverDetectors[index].EventTriggered -= Handle_ManeuverDetected;
                }
            }
        }

        #endregion
    }
}
