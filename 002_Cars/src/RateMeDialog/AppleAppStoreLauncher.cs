/*
 * Opens the given store URL through Unity's Application.OpenURL.
 */
using UnityEngine;

namespace RateMeDialog
{
    public class AppleAppStoreLauncher : IStoreLauncher
    {
        public void LaunchStore(string url)
        {
            Application.OpenURL(url);
        }
    }
}
