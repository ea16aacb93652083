/*
 * Opens a store page on Android: a Java helper class builds an intent from the URL through its
 * static launchStorePageURL, the current Unity activity starts it, and the using blocks release
 * each Java reference.
 */
using UnityEngine;

namespace RateMeDialog
{
    public class GooglePlayStoreLauncher : IStoreLauncher
    {
        public void LaunchStore(string url)
        {
            using (var up = new UnityEngine.AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (var currentActivity = up.GetStatic<UnityEngine.AndroidJavaObject>("currentActivity"))
            using (var jc = new UnityEngine.AndroidJavaClass("com.ixdenodev.storepagelauncher.StorePageLauncher"))
            using (var intent = jc.CallStatic<AndroidJavaObject>("launchStorePageURL", url))
            {
                currentActivity.Call("startActivity", intent);
            }
        }
    }
}
