/*
 * Handles the record-audio permission on demand rather than on resume: Start removes the resume
 * subscription the base Awake added, and checks run only when the microphone container raises
 * RequestPermission. A denial just records the never-ask-again flag without reopening the popup,
 * so the flow waits for the next request. When the container reports the microphone initialized,
 * the monitor is told to report.
 */
using Cars.Microphone;
using Cars.Utils;
using Cars.Loading;
using Cars.ModulePresentation.SceneModules;
using Cars.Configuration;
using UnityEngine;
using System;
using Signalphire;
using ModulePresentationV2;
using Signalphire.AndroidBuddyPermissions;
using Cars.Microphone.Abstraction;
using Common;

namespace Permissions
{
    public class MicrophonePermission : RequestPermissionBehaviour
    {
        [SerializeField]
        MicrophoneConfigurableContainerBehaviour _microphoneContainer;
        [SerializeField]
        private AbstractMonitorBehaviour _monitor;

        void Start()
        {
            // Awake runs before Start, so this removes the handler the base class attached;
            // returning from the background does not recheck this permission.
            _backgroundedMonitor.Reported -= BackgroundedMonitor_Reported;
            PermissionToRequest("android.permission.RECORD_AUDIO");
            _microphoneContainer.RequestPermission += HandleRequestPermission;
            _microphoneContainer.MicrophoneInitialized += HandleMicrophoneInitialized;
        }

        private void HandleRequestPermission(object sender, System.EventArgs args)
        {
            Debug.Log(this.gameObject.name + " REQUESTING MICROPHONE");
            CheckPermissionGranted();
        }

        protected override void CheckPermissionGranted()
        {
            Debug.Log(this.gameObject.name + " | CHECK MICROPHONE PERMISSION GRANTED");
            StatusResponse response = AndroidBuddy.Instance.GetAndroidPermissionStatus(_permission);
            switch (response)
            {
                case StatusResponse.PERMISSION_RESPONSE_ALREADY_GRANTED:
                    HandlePermissionGranted();
                    break;
                case StatusResponse.PERMISSION_RESPONSE_CAN_REQUEST:
                    ShowPermissionPopup();
                    break;
                case StatusResponse.PERMISSION_RESPONSE_PROVIDE_RATIONALE:
                    ShowPermissionPopup();
                    break;
            }
        }

        /// <summary>
        /// Ignores the caller's arguments and always loads the popup without a cancel button but
        /// with a close button.
        /// </summary>
        protected override void ShowPermissionPopup(bool cancelButtonActive = false, bool closeButtonActive = false)
        {
            base.ShowPermissionPopup(false, true);
        }

        void HandleMicrophoneInitialized(object sender, System.EventArgs args)
        {
            Debug.Log(this.gameObject.name + " MICROPHONE INITIALIZED");
            _monitor.OnReported(EventArgs.Empty);
        }

        /// <summary>
        /// Replaces the base behaviour, which would reopen the popup after recording the flag.
        /// </summary>
        protected override void HandlePermissionDenied(bool neverAskAgain)
        {
            _neverAskAgain = neverAskAgain;
        }

        protected override void Unsubscribe()
        {
            base.Unsubscribe();
            _microphoneContainer.MicrophoneInitialized -= HandleMicrophoneInitialized;
            _microphoneContainer.RequestPermission -= HandleRequestPermission;
        }
    }
}
