/*
 * Opens the platform app store page for rating. Awake picks a launcher and its target string for
 * the current platform: a Google Play launcher with the package string on Android, or an App Store
 * launcher with the URL on iPhone. LaunchStore then passes that string to the chosen launcher.
 */
using UnityEngine;

namespace RateMeDialog
{
    public class StoreLauncherProviderBehaviour : MonoBehaviour
    {
        private IStoreLauncher _storeLauncher;

        [Attributes.Require, SerializeField]
        private string _appleStoreUrl = "https://itunes.apple.com/app/idYOUR_APP_ID?mt=8";

        [SerializeField]
        private string _googleStoreUrl = "YOUR_ANDROID_PACKAGE_NAME";

        private string _launchString = string.Empty;

        private void Awake()
        {
            // Only Android and iPhone get a launcher; on any other platform _storeLauncher stays
            // null and _launchString stays empty.
            if(Application.platform == RuntimePlatform.Android)
            {
                _storeLauncher = new GooglePlayStoreLauncher();
                _launchString = _googleStoreUrl;
            }
            else if(Application.platform == RuntimePlatform.IPhonePlayer)
            {
                _storeLauncher = new AppleAppStoreLauncher();
                _launchString = _appleStoreUrl;
            }
        }

        /// <summary>
        /// Relies on Awake having run first, so that _storeLauncher has been assigned.
        /// </summary>
        public void LaunchStore()
        {
            _storeLauncher.LaunchStore(_launchString);
        }
    }
}
