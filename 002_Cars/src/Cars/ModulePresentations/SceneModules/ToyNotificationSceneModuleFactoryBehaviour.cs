/*
 * Lets callers request one of four toy notices. Each Load method records which notice to show,
 * plus the button flag for the plug-in notice, and then starts the base load. When the module is
 * reported loaded, OnShow calls the matching Show method on it. The stored type is read only at
 * that point, so a request made before then decides which notice appears.
 */
using UnityEngine;
using Cars.ModulePresentations.SceneModules;

namespace Cars.ModulePresentations.SceneModules
{
    public class ToyNotificationSceneModuleFactoryBehaviour : AbstractSceneModuleFactoryBehaviour<ToyNotificationSceneModuleBehaviour>
    {
        enum ToyNotificationType { BluetoothDisabled, ToyDisconnected, CriticalBattery, Plugin }
        /// <summary>
        /// Holds BluetoothDisabled, the first enum member, until a Load method sets it.
        /// </summary>
        ToyNotificationType _notificationType;
        bool _showButton;

        public void LoadBluetoothDisabledNotification()
        {
            _notificationType = ToyNotificationType.BluetoothDisabled;
            Load();
        }

        public void LoadDisconnectedNotification()
        {
            _notificationType = ToyNotificationType.ToyDisconnected;
            Load();
        }

        public void LoadCriticalBatteryNotification()
        {
            _notificationType = ToyNotificationType.CriticalBattery;
            Load();
        }

        public void LoadPluginNotification(bool showButton)
        {
            // Both fields are set before Load, so OnShow reads the values for this request.
            _showButton = showButton;
            _notificationType = ToyNotificationType.Plugin;
            Load();
        }

        protected override void OnShow(ToyNotificationSceneModuleBehaviour sceneModule)
        {
            switch (_notificationType)
            {
                case ToyNotificationType.BluetoothDisabled:
                    sceneModule.ShowBluetoothDisabled();
                    break;

                case ToyNotificationType.ToyDisconnected:
                    sceneModule.ShowDisconnected();
                    break;

                case ToyNotificationType.CriticalBattery:
                    sceneModule.ShowCrititcalBattery();
                    break;

                case ToyNotificationType.Plugin:
                    sceneModule.ShowPluginNotification(_showButton);
                    break;
            }
        }
    }
}
