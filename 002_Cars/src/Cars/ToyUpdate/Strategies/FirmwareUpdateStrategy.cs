/*
 * Decides whether a toy's two firmware images, the Nordic and ST ones, need updating, and drives
 * the upload until it finishes. StartUpdate subscribes to Bluetooth events and starts the
 * UpdateToy coroutine. Each pass of that coroutine reconnects if needed, chooses image paths from
 * the version checks, and raises a state event. It then hands the paths to UploadFirmwareImage,
 * which waits on a ToyUpdater. The ToyUpdater's callbacks set the shared complete and failed
 * flags, and these end the wait and, on success, the loop.
 */
using System;
using System.Collections;
using Cars.Connection;
using Cars.ContentManagement;
using Cars.CustomYieldInstructions;
using Cars.ToyAdapter;
using Cars.ToyData.Updaters;
using Cars.Utils;
using Sytavan.Platform;
using SytavanFirmwareUpdater;
using UnityEngine;

namespace Cars.ToyUpdate.Strategies
{
    public class FirmwareUpdateStrategy : AbstractUpdateStrategy
    {
        /// <summary>
        /// Supplies the bundled firmware assets, read by file name for their path and their version
        /// metadata.
        /// </summary>
        [SerializeField] private ContentAssetManager _assetManager;
        
        /// <summary>
        /// Set by the ToyUpdater's complete and failed callbacks, and reset before each run and
        /// each upload. Only the complete flag ends UpdateToy's loop.
        /// </summary>
        private bool _firmwareUpdaterComplete;
        private bool _firmwareUpdaterFailed;
        /// <summary>
        /// Guards StartUpdate against a second coroutine. While set, it makes a Bluetooth-enabled
        /// event re-raise the update state instead.
        /// </summary>
        private bool _updaterRunning;
        /// <summary>
        /// Chosen on each pass of UpdateToy: the asset's file path when that image needs updating,
        /// otherwise null.
        /// </summary>
        private string _nordicPath;
        private string _stPath;

        public override event EventHandler<BooleanEventArgs> BluetoothStatusChanged;
        public override event EventHandler<FloatEventArgs> ProgressUpdated;
        public override event EventHandler<UpdateStateEventArgs> UpdateStateChanged;
        public override event EventHandler<EventArgs> UpdateComplete;

        /// <summary>
        /// If an ST update is required, the update is always critical. Otherwise only the Nordic
        /// conditions listed here count. A Nordic asset version that merely differs does not make
        /// it critical.
        /// </summary>
        public override bool IsUpdateCritical()
        {
            var nordicCritical = _toyData.MainAppCorrupt
                                 || NordicVersionLessThanMin()
                                 || _toyData.NordicVersion.Major == 3
                                 || _toyData.NordicUpdateFlagSet;

            var stCritical = IsStUpdateRequired();

            return stCritical ? true : nordicCritical;
        }

        public override bool IsUpdateRequired()
        {
            return IsStUpdateRequired()
                   || IsNordicUpdateRequired();
        }

        /// <summary>
        /// Forced conditions come first. After them, a difference from the bundled asset version
        /// counts only when the major version is not 3 and the audio flag is not set.
        /// </summary>
        private bool IsNordicUpdateRequired()
        {
            var isSpeakerApp = _toyData.NordicVersion.Major == 3;

            // Because && binds tighter than ||, the middle condition is major 3 without the audio
            // flag set.
            if (NordicVersionLessThanMin()
                || isSpeakerApp && !_toyData.AudioUpdateFlagSet
                || _toyData.NordicUpdateFlagSet)
            {
                return true;
            }

            var nordicAsset = _assetManager.AssetData(NORDIC_FILENAME);

            if (nordicAsset != null)
            {
                var versionValue = _assetManager.AssetData(NORDIC_FILENAME).MetaDataValue(VERSION_META_KEY);

                // For example, an asset at 2.180 against a toy at 2.175 with major 2 and no audio
                // flag returns true.
                return !VersionUtils.SemverEquals(new Semver(versionValue), _toyData.NordicVersion) &&
                       (_toyData.NordicVersion.Major != 3 && !_toyData.AudioUpdateFlagSet);
            }

            return false;
        }

        /// <summary>
        /// Minimum is 8.132. For example, 8.131 and 7.500 are below it, while 8.132 and 9.0 are
        /// not.
        /// </summary>
        private bool StVersionLessThanMin()
        {
            return _toyData.StVersion.Major < 8 || (_toyData.StVersion.Major == 8 && _toyData.StVersion.Minor < 132);
        }

        /// <summary>
        /// Minimum is 2.173. For example, 2.172 and 1.999 are below it, while 2.173 is not.
        /// </summary>
        private bool NordicVersionLessThanMin()
        {
            return _toyData.NordicVersion.Major < 2 ||
                   (_toyData.NordicVersion.Major == 2 && _toyData.NordicVersion.Minor < 173);
        }

        /// <summary>
        /// A corrupt main app, the ST flag, or a version below the minimum forces an update.
        /// Otherwise the toy's version is compared with the bundled asset's.
        /// </summary>
        private bool IsStUpdateRequired()
        {
            if (_toyData.MainAppCorrupt || _toyData.StUpdateFlagSet || StVersionLessThanMin())
            {
                return true;
            }

            var stAsset = _assetManager.AssetData(ST_FILENAME);

            if (stAsset != null)
            {
                var versionValue = _assetManager.AssetData(ST_FILENAME).MetaDataValue(VERSION_META_KEY);

                // An empty or missing version in the metadata means no update. This differs from
                // the Nordic check, which does not test for an empty string.
                return
                    !string.IsNullOrEmpty(versionValue) &&
                    !VersionUtils.SemverEquals(new Semver(versionValue), _toyData.StVersion);
            }

            return false;
        }

        /// <summary>
        /// True only when no corruption or update flag is set, a pending language exists, and the
        /// audio flag is clear.
        /// </summary>
        private bool IsAudioBeingUpdated()
        {
            return !_toyData.MainAppCorrupt && !_toyData.NordicUpdateFlagSet && !_toyData.StUpdateFlagSet
                   && !string.IsNullOrEmpty(_toyData.PendingLanguage) && !_toyData.AudioUpdateFlagSet;
        }

        private void _connectionEvent_OnBluetoothDisabled()
        {
            BluetoothStatusChanged.Raise(this, new BooleanEventArgs(false));
        }

        /// <summary>
        /// Raises the Nordic or ST state when exactly one path is set. A corrupt main app, or both
        /// paths set, reports MainAppCorrupt. If neither path is set and the app is not corrupt, no
        /// event is raised.
        /// </summary>
        private void FireUpdateStatusEvent()
        {
            var nordicActive = !string.IsNullOrEmpty(_nordicPath);
            var stActive = !string.IsNullOrEmpty(_stPath);

            if (_toyData.MainAppCorrupt || (nordicActive && stActive))
            {
                UpdateStateChanged.Raise(this, new UpdateStateEventArgs(UpdateState.MainAppCorrupt));
                return;
            }

            else if (nordicActive && !stActive)
            {
                UpdateStateChanged.Raise(this, new UpdateStateEventArgs(UpdateState.Nordic));
                return;
            }

            if (stActive && !nordicActive)
            {
                UpdateStateChanged.Raise(this, new UpdateStateEventArgs(UpdateState.ST));
                return;
            }
        }

        /// <summary>
        /// During an update, enabling Bluetooth re-reports the current update state rather than a
        /// Bluetooth status.
        /// </summary>
        private void _connectionEvent_OnBluetoothEnabled()
        {
            if (_updaterRunning)
            {
                FireUpdateStatusEvent();
                return;
            }

            BluetoothStatusChanged.Raise(this, new BooleanEventArgs(true));
        }

        private void _toyUpdater_BluetoothStatusChanged(object sender,
            FirmwareUpdater.BluetoothStateChangedArgs e)
        {
            // Mirrors the updater's Bluetooth state into the shared connection object before
            // forwarding it to listeners.
            _connectionEvent.BluetoothState = e.Enabled ? BluetoothState.Enabled : BluetoothState.Disabled;
            BluetoothStatusChanged.Raise(this, new BooleanEventArgs(e.Enabled));
        }

        /// <summary>
        /// A call while an update is running returns at once, so only one UpdateToy coroutine runs.
        /// </summary>
        public override void StartUpdate()
        {
            if (_updaterRunning)
            {
                return;
            }
            
            _firmwareUpdaterComplete = false;
            _firmwareUpdaterFailed   = false;

            _updaterRunning = true;

            // The adapters are looked up when the update starts, not when the component is
            // created.
            _toyBoxAdapter = ToyBoxAdapterSingleton.Instance;
            Subscribe();

            ProgressUpdated.Raise(this, new FloatEventArgs(0));
            StartCoroutine(UpdateToy());
        }

        private IEnumerator UpdateToy()
        {
            yield return new WaitForEndOfFrame();

            _toyAdapter = LMQToyAdapterBehaviour.Instance;

            _firmwareUpdaterComplete = false;
            _firmwareUpdaterFailed   = false;

            // A failed upload leaves the complete flag false, so the loop re-checks versions and
            // tries again.
            while (!_firmwareUpdaterComplete)
            {
                // Reconnects and refreshes toy data before the version checks, which read that
                // data.
                if (!_connectionEvent.ToyConnected && !IsConnectingToToy)
                {
                    Debug.Log("FIRMWARE UPDATE - UPDATE FAILED");
                    yield return StartCoroutine(ConnectAndCollectToyData());
                }

                // Paths are recomputed from fresh toy data after each upload attempt, so an image
                // already brought up to date drops out.
                _nordicPath = IsNordicUpdateRequired() ? _assetManager.AssetData(NORDIC_FILENAME).FilePath : null;
                _stPath     = IsStUpdateRequired() ? _assetManager.AssetData(ST_FILENAME).FilePath : null;

                FireUpdateStatusEvent();

                // Nothing left to update ends the loop even though the complete flag was never
                // set.
                if (string.IsNullOrEmpty(_nordicPath) && string.IsNullOrEmpty(_stPath))
                {
                    break;
                }

                // The toy counts as plugged in only when it is not shutting down and the plugin
                // state reports it connected. Otherwise the coroutine waits for VerifyPluginState
                // first.
                var toyPluggedIn = _toyAdapter.State != Sytavan.ToyState.ShuttingDown
                                   && _pluginStateBehaviour.PluggedIn;

                if (!toyPluggedIn)
                {
                    yield return StartCoroutine(VerifyPluginState());
                    toyPluggedIn = true;
                }

                yield return StartCoroutine(UploadFirmwareImage(_nordicPath, _stPath));
            }

            // Cleared before UpdateComplete is raised, so a listener that calls StartUpdate again
            // is not blocked.
            _updaterRunning = false;

            Cleanup();
            UpdateComplete.Raise(this, EventArgs.Empty);
        }

        private IEnumerator UploadFirmwareImage(string nordicPath, string stPath)
        {
            var waitForToyUpdater = new InterruptableYieldInstruction();

            // On each check, the wait is stopped according to whether the updater reported
            // completion or failure.
            waitForToyUpdater.OnKeepWaiting += i =>
            {
                i.Stop(_firmwareUpdaterComplete || _firmwareUpdaterFailed);
            };

            // Cleared before the upload starts, so an outcome from a previous attempt cannot end
            // this wait.
            _firmwareUpdaterFailed   = false;
            _firmwareUpdaterComplete = false;

            using (var toyUpdater = new ToyUpdater())
            {
                SubscribeToToyUpdater(toyUpdater);
                Debug.Log("FIRMWARE UPDATE - STATING IMAGE UPLOAD");
                toyUpdater.StartUpload(nordicPath, stPath);

                yield return waitForToyUpdater;

                // Handlers are removed before the using block disposes the updater.
                UnsubscribeFromToyUpdater(toyUpdater);
            }
        }

        private void Cleanup()
        {
            Unsubscribe();
        }

        /// <summary>
        /// Removing the listeners first keeps repeated calls from registering each handler twice.
        /// </summary>
        private void Subscribe()
        {
            Unsubscribe();

            _connectionEvent.OnBluetoothEnabled.AddListener(_connectionEvent_OnBluetoothEnabled);
            _connectionEvent.OnBluetoothDisabled.AddListener(_connectionEvent_OnBluetoothDisabled);
        }

        private void Unsubscribe()
        {
            if (_connectionEvent != null)
            {
                _connectionEvent.OnBluetoothEnabled.RemoveListener(_connectionEvent_OnBluetoothEnabled);
                _connectionEvent.OnBluetoothDisabled.RemoveListener(_connectionEvent_OnBluetoothDisabled);
            }
        }

        /// <summary>
        /// Detaching first ensures each handler is attached to the updater only once.
        /// </summary>
        private void SubscribeToToyUpdater(ToyUpdater toyUpdater)
        {
            UnsubscribeFromToyUpdater(toyUpdater);

            toyUpdater.UpdateComplete            += _toyUpdater_UpdateComplete;
            toyUpdater.UpdateFailed              += _toyUpdater_UpdateFailed;
            toyUpdater.ProgressUpdated           += _toyUpdater_ProgressUpdated;
            toyUpdater.BluetoothStatusChanged    += _toyUpdater_BluetoothStatusChanged;
        }

        private void UnsubscribeFromToyUpdater(ToyUpdater toyUpdater)
        {
            if (toyUpdater != null)
            {
                toyUpdater.UpdateComplete            -= _toyUpdater_UpdateComplete;
                toyUpdater.UpdateFailed              -= _toyUpdater_UpdateFailed;
                toyUpdater.ProgressUpdated           -= _toyUpdater_ProgressUpdated;
                toyUpdater.BluetoothStatusChanged    -= _toyUpdater_BluetoothStatusChanged;
            }
        }

        private void _toyUpdater_UpdateComplete(object sender, EventArgs e)
        {
            Debug.Log("FIRMWARE UPDATE - UPDATE COMPLETE");
            _firmwareUpdaterComplete = true;
        }

        private void _toyUpdater_UpdateFailed(object sender, EventArgs e)
        {
            Debug.Log("FIRMWARE UPDATE - UPDATE FAILED");
            _firmwareUpdaterFailed = true;
        }

        /// <summary>
        /// Forwards the updater's progress unchanged, after the 0 that StartUpdate raises.
        /// </summary>
        private void _toyUpdater_ProgressUpdated(object sender, FloatEventArgs e)
        {
            ProgressUpdated.Raise(this, e);
        }

        /// <summary>
        /// Removes the Bluetooth listeners if the component is destroyed during an update, when
        /// UpdateToy never reaches its own Cleanup.
        /// </summary>
        private void OnDestroy()
        {
            Cleanup();
        }
    }
}
