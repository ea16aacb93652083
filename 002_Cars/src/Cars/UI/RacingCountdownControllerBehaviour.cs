/*
 * Starts the race countdown when the drive animation state exits while the scene is in the Racing
 * state. It shows the countdown module, and when that module reports that it has ended, it tells
 * the race manager to start the game. A showing flag stops a second countdown from starting while
 * one is still on screen.
 */
using Cars.Racing;
using Cars.UI.DriveScene;
using ModulePresentationV2;
using ValneRen;
using System;
using UnityEngine;

namespace Cars.UI {
    public class RacingCountdownControllerBehaviour : MonoBehaviour {
        [SerializeField]
        private AbstractModuleFactoryBehaviour _countDownModuleFactory;
        [SerializeField]
        private AnimatorUtilities.ReportOnAnimatorStateExitedBehaviour _animatorDriveStateReporter;
        [SerializeField]
        private RaceManagerBehaviour _raceManager;
        [SerializeField]
        private DriveSceneDataContainerBehaviour _driveSceneManager;

        private bool _isShowing;

        // Use this for initialization
        void Start() {
            _countDownModuleFactory.Ended += _countDownModuleFactory_Ended;
            _animatorDriveStateReporter.Reported += _animatorDriveStateReporter_Reported;
        }

        /// <summary>
        /// Clearing the flag before StartGame lets a later state exit start a new countdown.
        /// </summary>
        private void _countDownModuleFactory_Ended(object sender, ModuleFactoryEndedEventArgs e) {
            _isShowing = false;
            _raceManager.StartGame();
        }

        private void _animatorDriveStateReporter_Reported(object sender, System.EventArgs e) {
            if(!_isShowing && _driveSceneManager.DriveSceneState == DriveState.Racing) {
                StartCountDown();
            }    
        }

        private void StartCountDown() {
            _isShowing = true;
            _countDownModuleFactory.Show();
        }

        private void OnDestroy() {
            if(_animatorDriveStateReporter != null) {
                _animatorDriveStateReporter.Reported -= _animatorDriveStateReporter_Reported;
            }
            if(_countDownModuleFactory != null) {
                _countDownModuleFactory.Ended -= _countDownModuleFactory_Ended;
            }
        }
    }
}
