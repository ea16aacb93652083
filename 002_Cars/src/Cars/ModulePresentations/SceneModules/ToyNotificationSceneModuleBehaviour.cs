/*
 * Shows notices about the toy's link: toy disconnected, Bluetooth disabled, plug-in, and critical
 * battery. Each Show method records the notice type. SetNotificationSettings then fills the
 * localized title and description, subscribes to connection events, turns the animator on and
 * fires the trigger for that notice. Connection events move the panel between notices. Losing the
 * toy during a plug-in notice switches to the disconnected notice and remembers the plug-in notice
 * for the next reconnection. Losing Bluetooth switches to the Bluetooth notice, and re-enabling
 * Bluetooth moves on to the disconnected notice. A coroutine keeps searching while disconnected.
 * TurnOff followed by the monitor's report leads to Dismiss only when _unloadOnOff is set.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using I2.Loc;
using DG.Tweening;
using Sytavan;
using Cars.Connection;
using Cars.ToyData;
using Cars.ToyAdapter;
using Cars.Utils;
using Cars.Sensors;
using Cars.ModulePresentations.SceneModules;

namespace Cars.ModulePresentations.SceneModules
{
    public class ToyNotificationSceneModuleBehaviour : AbstractSceneModuleBehaviour
    {
        [SerializeField]
        ToyConnectionEvent _connectionEvent;
        [SerializeField]
        ToyDataVersionProviderBehaviourContainer _toyData;
        [SerializeField]
        Animator _animator;
        [SerializeField]
        string _onBoolName = "on";
        [SerializeField]
        Animator _carAnimator;
        [SerializeField]
        ToyPluginStateBehaviour _pluginState;

        [SerializeField]
        bool _unloadOnOff;
        [SerializeField]
        ModulePresentationV2.AbstractMonitorBehaviour _offReporter;

        [SerializeField]
        Text _titleText;
        [SerializeField]
        Text _descriptionText;
        [SerializeField]
        Text _pluginDescriptionText;
        [SerializeField]
        Button _continueButton;

        [SerializeField]
        string _bluetoothTitleLocKey;
        [SerializeField]
        string _bluetoothDescLocKey;
        [SerializeField]
        string _bluetoothTriggerName;

        [SerializeField]
        string _disconnectedTitleLocKey;
        [SerializeField]
        string _disconnectedDescLocKey;
        [SerializeField]
        string _disconnectedTriggerName;

        [SerializeField]
        string _pluginTitleLocKey;
        [SerializeField]
        string _pluginTriggerName;
        [SerializeField]
        GameObject _pluginImageGameObject;

        [SerializeField]
        string _criticalBatteryTitleLocKey;
        [SerializeField]
        string _criticalBatteryDescLocKey;
        [SerializeField]
        string _criticalBatteryTriggerName;

        /// <summary>
        /// None is the default value of both fields below. ShowCrititcalBattery never changes
        /// _notificationType.
        /// </summary>
        enum NotificationType {None, Disconnected, BluetoothDisabled, Plugin, CriticalBattery};
        NotificationType _notificationType;
        /// <summary>
        /// Holds Plugin after a plug-in notice is interrupted by toy or Bluetooth loss, so
        /// reconnecting restores that notice. It is reset to None once used.
        /// </summary>
        NotificationType _notificationAtDisconnect;

        IToyBoxAdapter _toyBoxAdapter;
        ILMQToyAdapter _toyAdapter;
        int _dismissCode;
        /// <summary>
        /// True while the search coroutine runs. When TurnOff or a connection handler clears it,
        /// the loop ends on its next frame.
        /// </summary>
        bool _lookingForToys;

        public void ReconnectToToy()
        {
            // This guard keeps at most one search coroutine running.
            if (_lookingForToys)
            {
                return;
            }
            _lookingForToys = true;
            StartCoroutine(LookForToys());
        }

        IEnumerator LookForToys()
        {
            // The search restarts every 15 seconds of game time. For example, a search started at
            // t=2 is stopped and restarted on the first frame after t=17, and again after t=32.
            _toyBoxAdapter.LookForToys(_toyData.ToyName);
            float startTime = Time.time;
            while (_lookingForToys)
            {
                if (Time.time - startTime > 15.0f)
                {
                    startTime = Time.time;
                    _toyBoxAdapter.StopLookingForToys();
                    _toyBoxAdapter.LookForToys(_toyData.ToyName);
                }

                yield return null;
            }
        }

        public void SetNotificationSettings(string animTriggerName, string titleLocKey, string descLocKey)
        {
            // The adapters are fetched here. SetNotificationSettings must therefore run before
            // ReconnectToToy or any connection handler that uses them.
            _toyAdapter = LMQToyAdapterBehaviour.Instance;
            _toyBoxAdapter = ToyBoxAdapterSingleton.Instance;

            // Setting Title.
            if (!string.IsNullOrEmpty(titleLocKey))
            {
                _titleText.text = ScriptLocalization.Get(titleLocKey);
            }
            else
            {
                _titleText.text = string.Empty;
            }

            // Setting Description.
            if (!string.IsNullOrEmpty(descLocKey))
            {
                // With a description key, the plain description text is shown. Without one, as for
                // the plug-in notice, the separate plug-in description object is shown instead.
                _pluginDescriptionText.gameObject.SetActive(false);
                _descriptionText.gameObject.SetActive(true);
                _descriptionText.text = ScriptLocalization.Get(descLocKey);
            }
            else
            {
                _pluginDescriptionText.gameObject.SetActive(true);
                _descriptionText.gameObject.SetActive(false);
                _descriptionText.text = string.Empty;
            }

            // Subscribe removes its listeners before adding them, so showing several notices in a
            // row leaves one listener per event.
            Subscribe();
            TurnOn();
            _animator.SetTrigger(animTriggerName);
        }

        public void TurnOn()
        {
            if (!_animator.GetBool(_onBoolName))
            {
                _animator.SetBool(_onBoolName, true);
            }
        }

        public void TurnOff(int dismissCode = 0)
        {
            _lookingForToys = false;
            _dismissCode = dismissCode;
            if (_animator.GetBool(_onBoolName))
            {
                _animator.SetBool(_onBoolName, false);
                // The car animator is switched on only by the plug-in notice and is switched off
                // here together with the panel.
                _carAnimator.SetBool("on", false);
            }
        }

        public void ShowDisconnected()
        {
            _notificationType = NotificationType.Disconnected;
            _pluginImageGameObject.gameObject.SetActive(false);
            SetNotificationSettings(_disconnectedTriggerName, _disconnectedTitleLocKey, _disconnectedDescLocKey);
            ReconnectToToy();
        }

        public void ShowBluetoothDisabled()
        {
            _pluginImageGameObject.gameObject.SetActive(false);
            // Only this notice listens for Bluetooth coming back, and that handler removes itself
            // when it runs.
            SubscribeToBluetoothEnabled();
            _notificationType = NotificationType.BluetoothDisabled;
            SetNotificationSettings(_bluetoothTriggerName, _bluetoothTitleLocKey, _bluetoothDescLocKey);
        }

        public void ShowPluginNotification(bool showButton)
        {
            _notificationType = NotificationType.Plugin;
            // Without a button, the notice closes when the plug-in state reports a true value.
            // With a button, the continue button closes it.
            if (!showButton)
            {
                SubscribeToPluginState();
            }
            else
            {
                SubscribeToContinueButton();
            }
            _pluginImageGameObject.gameObject.SetActive(true);
            _carAnimator.SetBool("on", true);
            // A null description key selects the plug-in description object rather than the plain
            // text.
            SetNotificationSettings(_pluginTriggerName, _pluginTitleLocKey, null);
            _continueButton.gameObject.SetActive(showButton);
        }

        void _toyAdapter_BatteryPluggedInStateReceived (object sender, BooleanEventArgs e)
        {
            // Only a true value closes the notice; a false value is ignored.
            if (e.Value)
            {
                TurnOff();
            }
        }

        /// <summary>
        /// _notificationType keeps whatever type it had before, so connection handlers treat this
        /// notice as that earlier type.
        /// </summary>
        public void ShowCrititcalBattery()
        {
            SetNotificationSettings(_criticalBatteryTriggerName, _criticalBatteryTitleLocKey, _criticalBatteryDescLocKey);
        }

        void _continueButtonOnClick()
        {
            // Clicks close only a plug-in notice.
            if (_notificationType == NotificationType.Plugin)
            {
                TurnOff();
            }
        }

        void _offReporter_Reported (object sender, System.EventArgs e)
        {
            // When _unloadOnOff is false, the report is ignored and the module stays loaded after
            // it turns off.
            if (_unloadOnOff)
            {
                Dismiss(_dismissCode);
            }
        }

        #region Subscriptions
        void _connectionEvent_OnToyConnected()
        {
            _lookingForToys = false;
            // Example: a plug-in notice is showing and the toy is lost, so the disconnected notice
            // appears. On reconnection, the plug-in notice comes back, with a button only if the
            // adapter's state is Pluggedin. In every other case the panel just turns off.
            if (_notificationAtDisconnect == NotificationType.Plugin)
            {
                _notificationAtDisconnect = NotificationType.None;
                ShowPluginNotification(_toyAdapter.State == ToyState.Pluggedin);
            }
            else
            {
                TurnOff();
            }
        }

        void _connectionEvent_OnToyDisconnected()
        {
            // Toy loss during any other notice type is ignored here.
            if (_notificationType == NotificationType.Plugin)
            {
                _notificationAtDisconnect = _notificationType;
                UnsubscribeFromContinueButton();
                ShowDisconnected();
            }
        }

        void _connectionEvent_OnBluetoothDisabled()
        {
            _lookingForToys = false;
            if (_notificationType == NotificationType.Plugin)
            {
                _notificationAtDisconnect = _notificationType;
                UnsubscribeFromContinueButton();
            }
            else if (_notificationType == NotificationType.Disconnected)
            {
                // When the disconnected notice is up, the adapter's active search is stopped as
                // well.
                _toyBoxAdapter.StopLookingForToys();
                _lookingForToys = false;
            }
            // This check skips re-showing the Bluetooth notice, and re-subscribing, when that
            // notice is already the current one.
            if (_notificationType != NotificationType.BluetoothDisabled)
            {
                ShowBluetoothDisabled();
            }
        }

        void _connectionEvent_OnBluetoothEnabled()
        {
            UnsubscribeFromBluetoothEnabled();
            if (_notificationType != NotificationType.Disconnected)
            {
                // This moves on to the disconnected notice, which starts searching for the toy
                // again.
                ShowDisconnected();
            }
        }

        void Subscribe()
        {
            Unsubscribe();
            _offReporter.Reported += _offReporter_Reported;
            _connectionEvent.OnToyDisconnected.AddListener(_connectionEvent_OnToyDisconnected);
            _connectionEvent.OnToyConnected.AddListener(_connectionEvent_OnToyConnected);
            _connectionEvent.OnBluetoothDisabled.AddListener(_connectionEvent_OnBluetoothDisabled);
        }

        void Unsubscribe()
        {
            if (_offReporter != null)
            {
                _offReporter.Reported -= _offReporter_Reported;
            }
            if (_connectionEvent != null)
            {
                _connectionEvent.OnToyDisconnected.RemoveListener(_connectionEvent_OnToyDisconnected);
                _connectionEvent.OnToyConnected.RemoveListener(_connectionEvent_OnToyConnected);
                _connectionEvent.OnBluetoothDisabled.RemoveListener(_connectionEvent_OnBluetoothDisabled);
            }
        }

        void SubscribeToBluetoothEnabled()
        {
            UnsubscribeFromBluetoothEnabled();
            _connectionEvent.OnBluetoothEnabled.AddListener(_connectionEvent_OnBluetoothEnabled);
        }

        void UnsubscribeFromBluetoothEnabled()
        {
            if (_connectionEvent != null)
            {
                _connectionEvent.OnBluetoothEnabled.RemoveListener(_connectionEvent_OnBluetoothEnabled);
            }
        }

        void SubscribeToPluginState()
        {
            UnsubscribeFromPluginState();
            _pluginState.PluginStateReceived += _toyAdapter_BatteryPluggedInStateReceived;
        }

        void UnsubscribeFromPluginState()
        {
            if (_connectionEvent != null)
            {
              // This also removes the toy-disconnected listener. ShowPluginNotification calls this
              // before SetNotificationSettings, whose Subscribe adds that listener back.
              _connectionEvent.OnToyDisconnected.RemoveListener(_connectionEvent_OnToyDisconnected);
            }
            if (_pluginState != null)
            {
                _pluginState.PluginStateReceived -= _toyAdapter_BatteryPluggedInStateReceived;
            }
        }

        void SubscribeToContinueButton()
        {
            UnsubscribeFromContinueButton();
            _continueButton.onClick.AddListener(_continueButtonOnClick);
        }

        void UnsubscribeFromContinueButton()
        {
            if (_continueButton != null)
            {
                _continueButton.onClick.RemoveListener(_continueButtonOnClick);
            }
        }

        /// <summary>
        /// Releases every listener this module added; each helper checks its target for null first.
        /// </summary>
        void OnDestroy()
        {
            UnsubscribeFromBluetoothEnabled();
            UnsubscribeFromPluginState();
            UnsubscribeFromContinueButton();
            Unsubscribe();
        }
        #endregion
    }
}
