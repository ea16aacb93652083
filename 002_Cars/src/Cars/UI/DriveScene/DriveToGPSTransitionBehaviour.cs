/*
 * Drives the animator between the drive view and the map view in response to monitor reports. Each
 * report from a to-GPS or to-drive monitor raises the matching event and sets the "on" bool. A
 * coroutine then sets the map bool at the end of the frame. A flag ignores further reports until
 * that coroutine has run, so two reports in the same frame start only one transition.
 * TransitionToGPSImmediate skips the coroutine and sets both bools at once, for use when the scene
 * opens.
 */
using System.Collections;
using UnityEngine;

namespace Cars.UI.DriveScene {
    public class DriveToGPSTransitionBehaviour : MonoBehaviour {
        [SerializeField]
        private Animator _mainAnimator;
        [SerializeField]
        private string _onBoolName;
        [SerializeField]
        private string _gpsBoolName;
        [SerializeField]
        private ModulePresentationV2.AbstractMonitorBehaviour[] _toGPSMonitors;
        [SerializeField]
        private ModulePresentationV2.AbstractMonitorBehaviour[] _toDriveMonitors;

        /// <summary>
        /// True from a report until the end of that frame; reports that arrive in between are
        /// dropped.
        /// </summary>
        private bool _transitioning = false;

        public event System.EventHandler<System.EventArgs> TransitioningToDrive;
        public event System.EventHandler<System.EventArgs> TransitioningToGPS;

        private void Start() {
            for(int i = 0; i < _toGPSMonitors.Length; i++) {
                _toGPSMonitors[i].Reported += Handle_ToGpsReported;
            }
            for(int i = 0; i < _toDriveMonitors.Length; i++) {
                _toDriveMonitors[i].Reported += Handle_ToDriveReported;
            }
        }

        private void Handle_ToGpsReported(object sender, System.EventArgs e) {
            if(!_transitioning) {
                // The event is raised before the animator changes, so listeners can prepare their
                // UI before the view moves.
                TransitioningToGPS.Raise();
                _transitioning = true;
                _mainAnimator.SetBool(_onBoolName, true);
                StartCoroutine(TransitionToGPS());
            }
        }
        private void Handle_ToDriveReported(object sender, System.EventArgs e) {
            if(!_transitioning) {
                TransitioningToDrive.Raise();
                _transitioning = true;
                _mainAnimator.SetBool(_onBoolName, true);
                StartCoroutine(TransitionToDrive());
            }
        }

        private IEnumerator TransitionToGPS() {
            // Waiting for the end of the frame lets the "on" bool take effect before the map bool
            // changes.
            yield return new WaitForEndOfFrame();
            _transitioning = false;
            _mainAnimator.SetBool(_gpsBoolName, true);
        }
        private IEnumerator TransitionToDrive() {
            yield return new WaitForEndOfFrame();
            _transitioning = false;
            _mainAnimator.SetBool(_gpsBoolName, false);
        }

        /// <summary>
        /// Does not touch or check the transitioning flag.
        /// </summary>
        public void TransitionToGPSImmediate() {
            TransitioningToGPS.Raise();
            _mainAnimator.SetBool(_gpsBoolName, true);
            _mainAnimator.SetBool(_onBoolName, true);
        }

        private void OnDestroy() {
            for(int i = 0; i < _toGPSMonitors.Length; i++) {
                if(_toGPSMonitors[i] != null) {
                    _toGPSMonitors[i].Reported -= Handle_ToGpsReported;
                }
            }
            for(int i = 0; i < _toDriveMonitors.Length; i++) {
                if(_toDriveMonitors[i] != null) {
                    _toDriveMonitors[i].Reported -= Handle_ToDriveReported;
                }
            }
        }
    }
}
