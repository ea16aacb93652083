/*
 * Shows the UI objects that belong to the current drive state and hides the objects for every
 * other state. On Start it may switch the view straight to the map. It then indexes the inspector
 * groups by state and activates the matching group. Whenever the transitioner announces a move
 * back to the drive view, it runs the same activation again, so the shown objects follow any state
 * change made while the map was open. The subscription is removed in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Cars.UI.DriveScene {
    public class DriveSceneUISetupBehaviour : MonoBehaviour {
        [SerializeField]
        private DriveSceneDataContainerBehaviour _driveSceneStateManager;

        [SerializeField]
        private DriveToGPSTransitionBehaviour _transitioner;

        [SerializeField]
        private DriveStateUI[] _driveStateObjects;

        /// <summary>
        /// Keyed by DriveState; two inspector groups with the same state make Add throw in Start.
        /// </summary>
        private Dictionary<DriveState, DriveStateUI> _stateUILookup = new Dictionary<DriveState, DriveStateUI>();

        private void Start() {
            _transitioner.TransitioningToDrive += _transitioner_TransitioningToDrive;
            // Outside the Performance drive state, and unless the map is on its Home tab, the
            // scene opens straight on the map view.
            if((_driveSceneStateManager.DriveSceneState != DriveState.Performance) && (_driveSceneStateManager.GpsState != GpsState.Home)) {
                _transitioner.TransitionToGPSImmediate();
            }
            for(int i = 0; i < _driveStateObjects.Length; i++) {
                _stateUILookup.Add(_driveStateObjects[i].DriveState, _driveStateObjects[i]);
            }
            ActivateCurrentDriveUI();
        }

        private void _transitioner_TransitioningToDrive(object sender, System.EventArgs e) {
            ActivateCurrentDriveUI();
        }

        /// <summary>
        /// Expects one group to match the current drive state. If several match, only the last one
        /// is switched on, and the earlier matches are left as they were. Each group that does not
        /// match is switched off.
        /// </summary>
        private void ActivateCurrentDriveUI() {
            DriveStateUI current = null;
            for(int i = 0; i < _driveStateObjects.Length; i++) {
                if(_driveStateObjects[i].DriveState == _driveSceneStateManager.DriveSceneState) {
                    current = _driveStateObjects[i];
                    continue;
                } else {
                    _driveStateObjects[i].SetObjectsActive(false);
                }
            }
            current.SetObjectsActive(true);
        }

        private void OnDestroy() {
            if(_transitioner != null) {
                _transitioner.TransitioningToDrive -= _transitioner_TransitioningToDrive;
            }
        }

        [System.Serializable]
        private class DriveStateUI {
            [SerializeField]
            private DriveState _state;
            [SerializeField]
            private GameObject[] _objects;

            public DriveState DriveState {
                get {
                    return _state;
                }
            }

            public GameObject[] Objects {
                get {
                    return _objects;
                }
            }

            public void SetObjectsActive(bool active) {
                for(int i = 0; i < _objects.Length; i++) {
                    _objects[i].SetActive(active);
                }
            }
        }
    }
}
