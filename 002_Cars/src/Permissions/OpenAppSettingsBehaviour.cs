/*
 * Opens the Android application details settings screen for this app. It takes the current
 * activity from UnityPlayer, builds a package URI from its package name with Uri.fromParts, wraps
 * it in an intent for the details settings action with the default category, and starts that
 * intent from the activity. Each using block disposes its Java reference once the activity has
 * been started.
 */
using Cars.Utils;
using Cars.Loading;
using Cars.ModulePresentation.SceneModules;
using Cars.Configuration;
using UnityEngine;
using System;
using Signalphire;
using Signalphire.AndroidBuddyPermissions;
using Common;

namespace Permissions
{
    public class OpenAppSettingsBehaviour : MonoBehaviour
    {
        public void OpenAppSettings()
        {
            using (AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (AndroidJavaObject activity = up.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                string packageName = activity.Call<string>("getPackageName");
                using (AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri"))
                using (AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("fromParts", "package", packageName, null))
                using (AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent", "android.settings.APPLICATION_DETAILS_SETTINGS", uriObject))
                {
                    intentObject.Call<AndroidJavaObject>("addCategory", "android.intent.category.DEFAULT");
                    intentObject.Call<AndroidJavaObject>("setFlags", 268435456);
                    activity.Call("startActivity", intentObject);
                }
            }
        }
    }
}
