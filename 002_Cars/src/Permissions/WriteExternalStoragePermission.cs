/*
 * Checks the write-storage permission as soon as the component starts; once granted it raises the
 * granted event and destroys its own GameObject, whose OnDestroy then removes the flow's
 * subscriptions.
 */
using Cars.Microphone;
using Cars.Utils;
using Cars.Loading;
using Cars.ModulePresentation.SceneModules;
using Cars.Configuration;
using UnityEngine;
using Signalphire;
using Signalphire.AndroidBuddyPermissions;
using Cars.Microphone.Abstraction;

namespace Permissions
{
    public class WriteExternalStoragePermission : RequestPermissionBehaviour
    {
        void Start()
        {
            PermissionToRequest("android.permission.WRITE_EXTERNAL_STORAGE");
            CheckPermissionGranted();
        }

        protected override void HandlePermissionGranted()
        {
            base.HandlePermissionGranted();
            GameObject.Destroy(this.gameObject);
        }
    }
}
