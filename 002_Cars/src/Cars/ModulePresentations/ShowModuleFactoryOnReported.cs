/*
 * Shows a module factory each time a monitor reports. It subscribes in Awake and unsubscribes in
 * OnDestroy.
 */
using UnityEngine;
using ModulePresentationV2;

namespace Cars.ModulePresentations
{
    public class ShowModuleFactoryOnReported : MonoBehaviour
    {
        [SerializeField]
        AbstractMonitorBehaviour _monitor;
        [SerializeField]
        AbstractModuleFactoryBehaviour _moduleFactory;

        void Awake()
        {
            _monitor.Reported += _monitor_Reported;
        }

        void _monitor_Reported (object sender, System.EventArgs e)
        {
            _moduleFactory.Show();
        }

        void OnDestroy()
        {
            // This check allows for a monitor that is unassigned or already destroyed.
            if (_monitor != null)
            {
                _monitor.Reported -= _monitor_Reported;
            }
        }
    }
}
