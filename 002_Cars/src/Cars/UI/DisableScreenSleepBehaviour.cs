/*
 * Stops screen dimming on Awake; -1 is Unity's SleepTimeout.NeverSleep.
 */
#pragma warning disable 1591
using UnityEngine;

namespace Cars.UI
{
    public class DisableScreenSleepBehaviour : MonoBehaviour
    {
        private void Awake()
        {
            Screen.sleepTimeout = -1;
        }
    }
}
