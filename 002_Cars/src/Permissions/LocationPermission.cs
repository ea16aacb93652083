/*
 * Requests coarse location when RequestPermission is called, running the shared check-and-popup
 * flow; once granted it raises the granted event and drops its resume and callback subscriptions
 * so no further checks run.
 */
using Cars.Microphone;
using Cars.Utils;
using Cars.Loading;
using Cars.ModulePresentation.SceneModules;
using Cars.Configuration;
using UnityEngine;
using Signalphire;
using Signalphire.AndroidBuddyPermissions;
using Common;

namespace Permissions
{
    public class LocationPermission : RequestPermissionBehaviour
    {
        public void RequestPermission()
        {
            PermissionToRequest("android.permission.ACCESS_COARSE_LOCATION");
            CheckPermissionGranted();
        }

        protected override void HandlePermissionGranted()
        {
            base.HandlePermissionGranted();
            Unsubscribe();
        }
    }
}
