/*
 * Passes the assigned ToyUpdater's WaitingForInterrupt event on as a monitor report: from Start
 * on, each time the updater raises it, OnReported is called with empty arguments.
 */
using Cars.ToyData.Updaters;
using UnityEngine;

namespace Cars.ToyData
{
    public class ReportOnUpdaterInteruptBehaviour : ModulePresentationV2.AbstractMonitorBehaviour
    {
        [SerializeField]
        private ToyUpdater _toyDataUpdater;

        private void Start()
        {
            _toyDataUpdater.WaitingForInterrupt += _toyDataUpdater_WaitingForInterrupt;
        }

        private void _toyDataUpdater_WaitingForInterrupt(object sender, System.EventArgs e)
        {
            OnReported(System.EventArgs.Empty);
        }
    }
}
