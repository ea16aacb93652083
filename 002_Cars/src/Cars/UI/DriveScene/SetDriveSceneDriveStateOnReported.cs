/*
 * Writes the configured drive state into the scene data container each time the linked monitor
 * reports. The subscription is made in Start and removed in OnDestroy.
 */
using ModulePresentationV2;
using System;
using UnityEngine;

namespace Cars.UI.DriveScene {
    public class SetDriveSceneDriveStateOnReported : MonoBehaviour {
        [SerializeField]
        private AbstractMonitorBehaviour _monitor;
        [SerializeField]
        private DriveSceneDataContainerBehaviour _driveStateManagerContainer;
        [SerializeField]
        private DriveState _state;
        
        private void Start() {
            _monitor.Reported += _monitor_Reported;
        }

        private void _monitor_Reported(object sender, EventArgs e) {
            _driveStateManagerContainer.DriveSceneState = _state;
        }

        private void OnDestroy() {
            if(_monitor != null) {
                _monitor.Reported -= _monitor_Reported;
            }
        }
    }
}
