using Cars.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cars.Connection;
using Cars.CustomYieldInstructions;
using Cars.ToyData;
using Cars.ModulePresentations.SceneModules;
using Cars.Sensors;
using Cars.ToyAdapter;
using Sytavan;

namespace Cars.ToyUpdate.Strategies
{
    /// <summary>
    /// Base for update strategies that share the reconnect, version-collection and plug-in checks;
    /// subclasses supply the events, the required/critical tests and the update itself.
    /// </summary>
    public abstract class AbstractUpdateStrategy : MonoBehaviour
    {
        #region Protected Constants
        protected const string NORDIC_FILENAME = "Firmware_Nordic";
        protected const string ST_FILENAME = "Firmware_ST";
        protected const string AUDIO_NORDIC_FILENAME = "Firmware_AudioNordic";
        protected const string VERSION_META_KEY = "Version";

        /// <summary>
        /// The audio nordic version
        /// </summary>
        protected const int AUDIO_NORDIC_VERSION_MAJOR = 3;
        /// <summary>
        /// Minimum major version of the Nordic firmware necessary to perform an update
        /// </summary>
        protected const int MIN_NORDIC_MAJOR = 2;

        /// <summary>
        /// Minimum minor version of the Nordic firmware necessary to perform an update
        /// </summary>
        protected const int MIN_NORDIC_MINOR = 173;
        /// <summary>
        /// Minimum major version of the ST firmware necessary to perform an update
        /// </summary>
        protected const int MIN_ST_MAJOR = 8;
        /// <summary>
        /// Minimum minor version of the ST firmware necessary to perform an update
        /// </summary>
        protected const int MIN_ST_MINOR = 132;

        protected const string ANIMATION_VERSION_META_KEY = "Animation Version";
        protected const string ANIMATION_DATA_FILENAME = "AnimationData";
        protected const string ANIMATION_DATA_MAP_FILENAME = "AnimationDataMap";
        protected const string LANGUAGE_META_KEY = "Language";
        protected const string ANIMATION_MANIFEST_FILENAME = "AnimationManifest";
        protected const string AUDIO_IMAGE_FILENAME = "AudioImage";
        protected const string AUDIO_CRC_META_KEY = "Audio Image Version";
        #endregion

        #region Protected Variables
        [SerializeField] protected ToyDataVersionProviderBehaviourContainer _toyData;
        [SerializeField] protected ToyConnectionEvent _connectionEvent;
        [SerializeField] protected ToyPluginStateBehaviour _pluginStateBehaviour;
        [SerializeField] private ToyNotificationSceneModuleFactoryBehaviour _toyNotificationModuleFactory;
        #endregion

        #region Protected members
        /// <summary>
        /// Object for communicating with and modifying toy state
        /// </summary>
        protected IToyBoxAdapter _toyBoxAdapter;
        /// <summary>
        /// Object for receiving info from toy
        /// </summary>
        protected ILMQToyAdapter _toyAdapter;
        /// <summary>
        /// True when we have verified that the plugin state is correct
        /// </summary>
        protected bool _pluginVerified = false;
        protected bool _toyDataCollected;
        #endregion

        #region Private Members
        private bool _connectingToToy;
        private bool _pluginStateReceived;
        #endregion

        public abstract event EventHandler<EventArgs> UpdateComplete;
        public abstract event EventHandler<FloatEventArgs> ProgressUpdated;
        public abstract event EventHandler<BooleanEventArgs> BluetoothStatusChanged;
        public abstract event EventHandler<UpdateStateEventArgs> UpdateStateChanged;

        #region Properties
        protected bool IsConnectingToToy
        {
            get { return _connectingToToy; }
        }
        #endregion

        #region Abstract Methods
        public abstract bool IsUpdateRequired();
        public abstract bool IsUpdateCritical();
        #endregion

        #region Update
        public abstract void StartUpdate();
        #endregion

        #region Helpers
        /// <summary>
        /// Checks the plugged-in state of the toy and displays a popup requesting plugging in of toy
        /// until plugged-in state is verified
        /// </summary>
        /// <returns></returns>
        protected IEnumerator VerifyPluginState()
        {
            // Adapters are fetched on every call so the checks work even when this coroutine runs
            // before StartUpdate has set them.
            _toyBoxAdapter = SingletonBehaviour<ToyBoxAdapterSingleton>.Instance;
            _toyAdapter = SingletonBehaviour<LMQToyAdapterBehaviour>.Instance;

            // Subscribed before any battery request so a reply arriving within the first wait is
            // not missed; the matching unsubscribe runs at the end of this coroutine.
            SubscribeForPluginStateReceived();
            // If the adapter state is not reporting the battery state, we must collect it first
            if (_toyAdapter.State != ToyState.FirmwareUpdate && _toyAdapter.State != ToyState.LPMode)
            {
                // Reset so only a reply to these requests counts; the loop also ends if the toy
                // enters LPMode, since requests only work in regular toy mode.
                _pluginStateReceived = false;
                while (!_pluginStateReceived && _toyAdapter.State != ToyState.LPMode)
                {
                    _toyAdapter.RequestBatteryState(); // This can only be done while in regular toy mode
                    // The request is repeated every 1.5 seconds until a plug-in state arrives or
                    // the toy changes mode.
                    yield return new WaitForSeconds(1.5f);
                }
            }

            // Check with toy which is the state upon entering
            if (_toyAdapter.State == ToyState.FirmwareUpdate ||
                _pluginStateReceived && !_pluginStateBehaviour.PluggedIn)
            {
                // In FirmwareUpdate state the plug-in state is never read, so the popup is always
                // shown and only dismissal or a plugged-in report ends the wait.
                InterruptableYieldInstruction waitForPluginVerification = new InterruptableYieldInstruction();
                waitForPluginVerification.OnKeepWaiting += (i) =>
                {
                    // Dismissing the notification counts as verification, so this can finish with
                    // the toy still unplugged.
                    i.Stop(_pluginVerified || _pluginStateBehaviour.PluggedIn);
                };
                SubscribeForPluginVerification();
                // Cleared after subscribing and before the popup loads, so an earlier dismissal
                // cannot end this wait at once.
                _pluginVerified = false;
                _toyNotificationModuleFactory.LoadPluginNotification(_toyData.MainAppCorrupt ||
                                                                     _toyAdapter.State == ToyState.FirmwareUpdate);
                yield return waitForPluginVerification;
            }
            // If no plug-in state was received and the toy is not in FirmwareUpdate, no popup is
            // shown and the coroutine just returns.
            UnsubscribeFromPluginStateReceived();
        }

        /// <summary>
        /// Looks for toy and collects its version numbers
        /// </summary>
        /// <returns></returns>
        protected IEnumerator ConnectAndCollectToyData()
        {
            // Reset so data from an earlier connection is never taken as current; the
            // VersionsCollected handler or a corrupt main app sets it again.
            _toyDataCollected = false;
            _toyBoxAdapter = SingletonBehaviour<ToyBoxAdapterSingleton>.Instance;
            _toyAdapter = SingletonBehaviour<LMQToyAdapterBehaviour>.Instance;

            // Set before each search; the connection wait stops 15 seconds after it, connected or
            // not, and the outer loop then searches again.
            float lookingStartTime = 0;
            _connectingToToy = true;
            bool connectionSequenceComplete = false;
            InterruptableYieldInstruction waitForBluetooth = new InterruptableYieldInstruction();
            waitForBluetooth.OnKeepWaiting += (i) =>
            {
                i.Stop(_connectionEvent.BluetoothState == BluetoothState.Enabled);
            };

            InterruptableYieldInstruction waitForConnectionOrTimeout = new InterruptableYieldInstruction();
            waitForConnectionOrTimeout.OnKeepWaiting += (i) =>
            {
                // Time.time is in seconds, so with lookingStartTime 10 the wait ends at 25 even
                // with no toy found.
                bool toyConnected = _connectionEvent.ToyConnected || Time.time - lookingStartTime >= 15;
                i.Stop(toyConnected);
            };

            InterruptableYieldInstruction waitForDataCollection = new InterruptableYieldInstruction();
            waitForDataCollection.OnKeepWaiting += (i) =>
            {
                // We might get the MainAppCorrupt stated and not manage to collect everything before the player tries to plug it in so we stop looking for the data when the toy is corrupt
                _toyDataCollected = _toyData.MainAppCorrupt ? true : _toyDataCollected;
                // Also ends on disconnect or Bluetooth loss so the outer loop can reconnect
                // instead of waiting forever.
                i.Stop(!_connectionEvent.ToyConnected ||
                        _connectionEvent.BluetoothState != BluetoothState.Enabled ||
                        _toyDataCollected);
            };
            // Subscribed before the loop so collection finishing during any of its waits is
            // recorded; removed once the loop ends.
            _toyData.VersionsCollected += Handle_VersionsCollected;
            while (!connectionSequenceComplete)
            {
                // No search while the toy is Upgrading, since a new scan would disturb a running
                // upgrade.
                if (!_connectionEvent.ToyConnected && _toyAdapter.State != ToyState.Upgrading)
                {
                    // The previous search is stopped first so only one search for this toy name is
                    // active.
                    _toyBoxAdapter.StopLookingForToys();
                    _toyBoxAdapter.LookForToys(_toyData.ToyName);
                    lookingStartTime = Time.time;
                    yield return waitForConnectionOrTimeout;
                }

                if(_connectionEvent.BluetoothState != BluetoothState.Enabled)
                {
                    yield return waitForBluetooth;
                }

                if (_connectionEvent.ToyConnected && !_toyDataCollected)
                {
                    _toyData.StartVersionCollection(true);
                    // A fixed 3 second pause comes before the collection check, so even fast
                    // collection takes at least 3 seconds.
                    yield return new WaitForSeconds(3f);
                    yield return waitForDataCollection;
                }
                bool connected = _connectionEvent.ToyConnected;
                // Loops until the toy is connected and its data collected at the same time; a
                // disconnect after collection starts another round.
                connectionSequenceComplete = connected && _toyDataCollected;
                // Waits one frame so a failing round cannot spin within a single frame.
                yield return null;
            }
            _toyData.VersionsCollected -= Handle_VersionsCollected;
            _connectingToToy = false;
        }

        private void _toyAdapter_BatteryPluggedInStateReceived(object sender, BooleanEventArgs e)
        {
            _pluginStateReceived = true;
        }

        private void Handle_VersionsCollected(object sender, EventArgs e)
        {
            // Collected data counts only if the toy is still connected when the event arrives.
            _toyDataCollected = _connectionEvent.ToyConnected;
        }
        #endregion

        #region Event Management

        private void SubscribeForPluginStateReceived()
        {
            // Removing first keeps repeated calls from adding the handler twice.
            UnsubscribeFromPluginStateReceived();
            _toyAdapter.BatteryPluggedInStateReceived += _toyAdapter_BatteryPluggedInStateReceived;
        }

        private void UnsubscribeFromPluginStateReceived()
        {
            if (_toyAdapter != null)
            {
                _toyAdapter.BatteryPluggedInStateReceived -= _toyAdapter_BatteryPluggedInStateReceived;
            }
        }

        private void SubscribeForPluginVerification()
        {
            // Removing first keeps repeated plug-in checks from stacking dismissal handlers.
            UnsubscribeForPluginVerification();
            _toyNotificationModuleFactory.SceneModuleDismissed += ToyNotificationModuleFactorySceneModuleDismissed;
        }

        private void UnsubscribeForPluginVerification()
        {
            if (_toyNotificationModuleFactory != null)
            {
                _toyNotificationModuleFactory.SceneModuleDismissed -= ToyNotificationModuleFactorySceneModuleDismissed;
            }
        }

        private void ToyNotificationModuleFactorySceneModuleDismissed(object sender, IntEventArgs e)
        {
            _pluginVerified = true;
        }
        #endregion
    }
}
