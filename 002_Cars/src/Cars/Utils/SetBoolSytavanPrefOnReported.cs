/*
 * Stores a fixed bool under a configured key through PlayerPrefsAdapter each time a monitor
 * reports. Repeated reports write the same value again, which has no further effect.
 */
using ModulePresentationV2;
using ValneRen;
using System;
using UnityEngine;

namespace Cars.Utils
{
    public class SetBoolSytavanPrefOnReported : MonoBehaviour
    {
        [SerializeField]
        private AbstractMonitorBehaviour _monitor;

        [SytavanPref]
        [SerializeField]
        private string _sytavanPrefKey;

        [SerializeField]
        private bool _valueToSet;

        private void Awake()
        {
            _monitor.Reported += _monitor_Reported;
        }

        private void _monitor_Reported(object sender, EventArgs e)
        {
            // The write happens at report time, so the stored value exists only after the first
            // report.
            PlayerPrefsAdapter.SetBool(_sytavanPrefKey, _valueToSet);
        }

        private void OnDestroy()
        {
            if (_monitor != null)
            {
                _monitor.Reported -= _monitor_Reported;
            }
        }
    }
}
