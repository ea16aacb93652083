/*
 * Activates or deactivates a target object when a monitor reports. ActivateObject is public, so it
 * can also be called directly, for example from a UI event.
 */
using ModulePresentationV2;
using System;
using UnityEngine;

namespace Cars.UI
{
    public class SetGameObjectActiveOnReportedBehaviour : MonoBehaviour
    {
        [SerializeField]
        private AbstractMonitorBehaviour _monitor;

        [SerializeField]
        private GameObject _object;

        [SerializeField]
        private bool _active;

        private void Awake()
        {
            _monitor.Reported += _monitor_Reported;
        }

        private void _monitor_Reported(object sender, EventArgs e)
        {
            ActivateObject();
        }

        private void OnDestroy()
        {
            if (_monitor != null)
            {
                _monitor.Reported -= _monitor_Reported;
            }
        }

        public void ActivateObject()
        {
            // _active decides the direction; false hides the object on every report.
            _object.SetActive(_active);
        }
    }
}
