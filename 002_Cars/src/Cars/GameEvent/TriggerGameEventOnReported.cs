/*
 * Relays reports from the assigned monitors as this component's own game event: Start subscribes
 * to each monitor's Reported event, each report raises EventTriggered, and OnDestroy removes the
 * subscriptions.
 */
using System;
using ModulePresentationV2;
using UnityEngine;

namespace Cars.GameEvent {

    public class TriggerGameEventOnReported : AbstractGameEventBehaviour {

        public override event EventHandler<EventArgs> EventTriggered;

        #region declarations

        [SerializeField]
        private AbstractMonitorBehaviour[] _monitors;
        #endregion

        private void Start() {
            if (_monitors != null) {
                for (int index = 0; index < _monitors.Length; index++) {
                    _monitors[index].Reported += Handle_Reported;
                }
            }
        }

        private void Handle_Reported(object sender, EventArgs e) {
            // The reporting monitor and its arguments are dropped, so listeners see this component
            // as sender with empty arguments.
            EventTriggered.Raise(this, EventArgs.Empty);
        }

        private void OnDestroy() {
            if (_monitors != null) {
                for (int index = 0; index < _monitors.Length; index++) {
                    // Unity makes destroyed monitors compare equal to null, so they are skipped.
                    if (_monitors[index] != null) {
                        _monitors[index].Reported -= Handle_Reported;
                    }
                }
            }
        }
    }
}
