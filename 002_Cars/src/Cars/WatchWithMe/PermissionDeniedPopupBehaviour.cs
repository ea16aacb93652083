/*
 * Shows the permission-denied popup by turning on its animator flag and activating the Android or
 * iOS variant that matches the platform passed in.
 */
using UnityEngine;

namespace Cars.WatchWithMe
{
    public class PermissionDeniedPopupBehaviour : MonoBehaviour
    {
        [SerializeField]
        private Animator _animator;

        [SerializeField]
        private GameObject _androidVersion;

        [SerializeField]
        private GameObject _iosVersion;

        public void ActivatePopup(RuntimePlatform platform)
        {
            // The animator's "on" parameter is set for every platform, before the variant is
            // chosen.
            _animator.SetBool("on", true);

            // Platforms other than Android and iPhone run only the animator step, and no variant
            // object is activated.
            switch (platform)
            {
                case RuntimePlatform.Android:
                    _androidVersion.SetActive(true);
                    break;

                case RuntimePlatform.IPhonePlayer:
                    _iosVersion.SetActive(true);
                    break;
            }
        }
    }
}
