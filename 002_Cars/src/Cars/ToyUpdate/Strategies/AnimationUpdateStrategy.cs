/*
 * Decides whether the toy's animation data must be rewritten and, if so, uploads it.
 * IsUpdateRequired compares the animation version the toy reports, and its corrupt and update
 * flags, with the version in the downloaded asset's metadata. IsUpdateCritical also requires a
 * manifest file under persistent data. StartUpdate runs a coroutine loop that reconnects through
 * the base helpers when needed, waits for plug-in verification and then uploads the data and map
 * files with a ToyUpdater. The updater's events set flags that a polling yield instruction waits
 * on, and its progress and Bluetooth changes are raised again from this object. Cleanup removes
 * listeners and deletes the downloaded animation assets, both when the update finishes and when
 * the object is destroyed.
 */
using Cars.ContentManagement;
using Cars.CustomYieldInstructions;
using Cars.ToyData.Updaters;
using Cars.Utils;
using System;
using System.Collections;
using UnityEngine;
using SytavanFirmwareUpdater;
using Sytavan;
using System.IO;

namespace Cars.ToyUpdate.Strategies
{
    public class AnimationUpdateStrategy : AbstractUpdateStrategy
    {
        [SerializeField] private ContentAssetManager _assetManager;

        private bool _firmwareUpdaterComplete;
        private bool _firmwareUpdaterFailed;

        public override event EventHandler<EventArgs> UpdateComplete;
        public override event EventHandler<UpdateStateEventArgs> UpdateStateChanged;
        public override event EventHandler<FloatEventArgs> ProgressUpdated;
        public override event EventHandler<BooleanEventArgs> BluetoothStatusChanged;

        #region Update
        public override bool IsUpdateRequired()
        {
            // A corrupt main app, a set update flag or a version of 0 from the toy forces an
            // update, whatever content has been downloaded.
            if (_toyData.MainAppCorrupt || 
                _toyData.AnimationUpdateFlagSet || 
                _toyData.AnimationVersion == 0)
            {
                return true;
            }

            AssetData animationInformation = _assetManager.AssetData(ANIMATION_DATA_FILENAME);

            // With no downloaded animation asset there is nothing to write, so no update is
            // reported.
            if (animationInformation == null)
            {
                return false;
            }

            // uint.Parse throws if the metadata value isn't a plain unsigned number. For example,
            // asset version "5" against toy version 4 gives true.
            return uint.Parse(animationInformation.MetaDataValue(ANIMATION_VERSION_META_KEY)) != _toyData.AnimationVersion;
        }

        public override bool IsUpdateCritical()
        {
            if(IsUpdateRequired())
            {
                return true;
            }

            string animationTargetFolder = Path.Combine(Application.persistentDataPath, "LMQ_Animation");
            // Even when the versions match, a missing manifest file makes the update critical.
            bool validManifestExists = Directory.Exists(animationTargetFolder) && File.Exists(Path.Combine(animationTargetFolder, ANIMATION_MANIFEST_FILENAME + ".bin"));

            return !validManifestExists;
        }

        public override void StartUpdate()
        {
            _toyAdapter = SingletonBehaviour<ToyAdapter.LMQToyAdapterBehaviour>.Instance;
            Subscribe();
            // These are raised before the coroutine starts, so listeners see the Animation state
            // and 0 progress first.
            UpdateStateChanged.Raise(this, new UpdateStateEventArgs(UpdateState.Animation));
            ProgressUpdated.Raise(this, new FloatEventArgs(0f));
            StartCoroutine(UpdateToy());
        }

        private IEnumerator UpdateToy()
        {
            yield return null;
            _firmwareUpdaterComplete = false;
            _firmwareUpdaterFailed = false;

            // A failed upload leaves _firmwareUpdaterComplete false, so the loop reconnects,
            // checks the plug state and uploads again.
            while (!_firmwareUpdaterComplete)
            {
                UpdateStateChanged.Raise(this, new UpdateStateEventArgs(UpdateState.Animation));
                if (!_connectionEvent.ToyConnected)
                {
                    yield return StartCoroutine(ConnectAndCollectToyData());
                }

                // While the toy is in FirmwareUpdate state, the stored plug state is not used and
                // the toy counts as unplugged, so VerifyPluginState runs.
                bool toyPluggedIn = _toyAdapter.State != ToyState.FirmwareUpdate ? _pluginStateBehaviour.PluggedIn : false;
                if (!toyPluggedIn)
                {
                    yield return StartCoroutine(VerifyPluginState());
                    toyPluggedIn = true;
                }

                // A set update flag forces the write, as in IsUpdateRequired.
                if (!_toyData.AnimationUpdateFlagSet && IsToyAnimationsValid())
                {
                    // Leaving the loop here skips the upload, but Cleanup and UpdateComplete still
                    // run.
                    break;
                }
                yield return StartCoroutine(UpdateAnimations());
            }

            Cleanup();
            UpdateComplete.Raise(this, EventArgs.Empty);
        }

        private IEnumerator UpdateAnimations()
        {
            _firmwareUpdaterComplete = false;
            _firmwareUpdaterFailed = false;
            // The ToyUpdater's complete and failed handlers set these flags, and the instruction
            // polls them until one is true.
            InterruptableYieldInstruction waitForToyUpdater = new InterruptableYieldInstruction();
            waitForToyUpdater.OnKeepWaiting += (i) =>
            {
                i.Stop(_firmwareUpdaterComplete || _firmwareUpdaterFailed);
            };

            string animDataFilePath = _assetManager.AssetData(ANIMATION_DATA_FILENAME).FilePath;
            string animDataMapFilePath = _assetManager.AssetData(ANIMATION_DATA_MAP_FILENAME).FilePath;

            using (ToyUpdater toyUpdater = new ToyUpdater())
            {
                SubscribeToToyUpdater(toyUpdater);
                UpdateStateChanged.Raise(this, new UpdateStateEventArgs(UpdateState.Animation));
                // Only the animation data and map paths are passed, so this upload writes
                // animation content alone.
                toyUpdater.StartUpload(null, null, animDataFilePath, animDataMapFilePath, 0u, null);
                yield return waitForToyUpdater;
                // Handlers are removed before the using block disposes the updater.
                UnsubscribeFromToyUpdater(toyUpdater);
            }
        }

        private void _connectionEvent_OnBluetoothDisabled()
        {
            BluetoothStatusChanged.Raise(this, new BooleanEventArgs(false));
        }

        private void _connectionEvent_OnBluetoothEnabled()
        {
            BluetoothStatusChanged.Raise(this, new BooleanEventArgs(true));
        }

        private void _toyUpdater_BluetoothStatusChanged(object sender, FirmwareUpdater.BluetoothStateChangedArgs e)
        {
            BluetoothStatusChanged.Raise(this, new BooleanEventArgs(e.Enabled));
        }
        #endregion

        #region Helpers

        private bool IsToyAnimationsValid()
        {
            AssetData animationInformation = _assetManager.AssetData(ANIMATION_DATA_FILENAME);
            // This is the same comparison as at the end of IsUpdateRequired, without its
            // corrupt-app, flag or zero-version checks.
            return uint.Parse(animationInformation.MetaDataValue(ANIMATION_VERSION_META_KEY)) == _toyData.AnimationVersion;
        }

        private void Cleanup()
        {
            Unsubscribe();
            // Once these are deleted, IsUpdateRequired finds no asset and returns false unless the
            // toy's own state forces an update.
            _assetManager.DeleteAsset(ANIMATION_DATA_FILENAME);
            _assetManager.DeleteAsset(ANIMATION_DATA_MAP_FILENAME);
        }
        #endregion

        #region Event Management

        private void SubscribeToToyUpdater(ToyUpdater toyUpdater)
        {
            // Removing the handlers first keeps a repeated subscription from attaching them twice.
            UnsubscribeFromToyUpdater(toyUpdater);
            toyUpdater.UpdateComplete += _toyUpdater_UpdateComplete;
            toyUpdater.UpdateFailed += _toyUpdater_UpdateFailed;
            toyUpdater.ProgressUpdated += _toyUpdater_ProgressUpdated;
            toyUpdater.BluetoothStatusChanged += _toyUpdater_BluetoothStatusChanged;
        }

        private void UnsubscribeFromToyUpdater(ToyUpdater toyUpdater)
        {
            if (toyUpdater != null)
            {
                toyUpdater.UpdateComplete -= _toyUpdater_UpdateComplete;
                toyUpdater.UpdateFailed -= _toyUpdater_UpdateFailed;
                toyUpdater.ProgressUpdated -= _toyUpdater_ProgressUpdated;
                toyUpdater.BluetoothStatusChanged -= _toyUpdater_BluetoothStatusChanged;
            }
        }

        private void Subscribe()
        {
            // Removing the listeners first keeps repeated StartUpdate calls from adding
            // duplicates.
            Unsubscribe();
            _connectionEvent.OnBluetoothEnabled.AddListener(_connectionEvent_OnBluetoothEnabled);
            _connectionEvent.OnBluetoothDisabled.AddListener(_connectionEvent_OnBluetoothDisabled);
        }

        private void Unsubscribe()
        {
            if(_connectionEvent != null)
            {
                _connectionEvent.OnBluetoothEnabled.RemoveListener(_connectionEvent_OnBluetoothEnabled);
                _connectionEvent.OnBluetoothDisabled.RemoveListener(_connectionEvent_OnBluetoothDisabled);
            }
        }

        private void _toyUpdater_UpdateComplete(object sender, EventArgs e)
        {
            _firmwareUpdaterComplete = true;
        }

        private void _toyUpdater_UpdateFailed(object sender, EventArgs e)
        {
            _firmwareUpdaterFailed = true;
        }

        private void _toyUpdater_ProgressUpdated(object sender, FloatEventArgs e)
        {
            ProgressUpdated.Raise(this, e);
        }

        /// <summary>
        /// If the object is destroyed in the middle of an update, this still removes the listeners
        /// and deletes the downloaded files.
        /// </summary>
        private void OnDestroy()
        {
            Cleanup();
        }

        #endregion
    }
}
