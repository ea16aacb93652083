/*
 * Turns a plain monitor report into a numbered event. Several instances can watch different
 * monitors and each report a fixed number, for example 3, to one listener that tells them apart by
 * Numeral.
 */
using ModulePresentationV2;
using System;
using UnityEngine;

namespace Cars.UI
{
    public class NumeralInputReporterBehaviour : MonoBehaviour
    {
        [SerializeField]
        private int _reportNumber;

        [SerializeField]
        private AbstractMonitorBehaviour _monitor;

        public event EventHandler<NumeralReportedEventArgs> Reported;

        private void Awake()
        {
            _monitor.Reported += _monitor_Reported;
        }

        private void _monitor_Reported(object sender, EventArgs e)
        {
            // The handler list is copied to a local first, so a subscriber removed between the
            // check and the call cannot cause a null invocation.
            EventHandler<NumeralReportedEventArgs> reported = Reported;
            if (reported != null)
            {
                reported(this, new NumeralReportedEventArgs() { Numeral = _reportNumber });
            }
        }

        private void OnDestroy()
        {
            if (_monitor != null)
            {
                _monitor.Reported -= _monitor_Reported;
            }
        }
    }

    public class NumeralReportedEventArgs : EventArgs
    {
        public int Numeral { get; set; }
    }
}
