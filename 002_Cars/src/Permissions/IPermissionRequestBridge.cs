/*
 * Microphone permission bridge: it requests permission, reads the current status and takes a
 * granted flag through SendMicrophoneResponseReceived, beside the
 * MicrophonePermissionResponseReceived event.
 */
using System;

namespace Permissions
{
    public interface IPermissionRequestBridge
    {
		event EventHandler<PermissionRequestEventArgs> MicrophonePermissionResponseReceived;
        void SendMicrophoneResponseReceived(bool permissionGranted);

        void RequestMicrophonePermissions();

        AuthorizationStatus GetCurrentMicrophonePermissionsStatus();
    }
}
