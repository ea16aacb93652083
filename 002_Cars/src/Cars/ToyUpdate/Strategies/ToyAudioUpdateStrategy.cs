/*
 * Runs an audio image update on a connected toy as a Unity component. StartUpdate subscribes to
 * events from the toy adapter, the connection and the image util, then starts RunAudioUpdate. That
 * coroutine repeats until the firmware updater reports completion. Each pass reconnects, checks
 * the plug-in state, writes a new audio CRC, processes the audio files, asks the toy for the last
 * audio block it wrote, and uploads from there. Event handlers set the flag, block and CRC fields
 * that the polling loops read. When it finishes, it deletes the image asset, clears the pending
 * language and removes every subscription.
 */
using Cars.Connection;
using Cars.ContentManagement;
using Cars.CustomYieldInstructions;
using Cars.ToyAdapter;
using Cars.ToyData.Updaters;
using Cars.Utils;
using Sytavan;
using Sytavan.Platform;
using SytavanFirmwareUpdater;
using System;
using System.Collections;
using UnityEngine;

namespace Cars.ToyUpdate.Strategies
{
    public class ToyAudioUpdateStrategy : AbstractUpdateStrategy
    {

        /// <summary>
        /// Asset checked first for the new audio CRC metadata; the AUDIO_IMAGE_FILENAME asset is
        /// only the fallback.
        /// </summary>
        private const string SEPARATED_IMAGE_FILENAME = "AudioImage01";

        private const uint HEADERSIZE = 32;

        private const uint BLOCKSIZE = 131072;

        [SerializeField]
        private ContentAssetManager _assetManager                       = null;

        [SerializeField]
        private ToyAudioImageUtil _imageUtil                            = null;
        
        private ToyUpdater _toyUpdater                                  = null;

        /// <summary>
        /// Starts true, so a Bluetooth-enabled event before any update raises
        /// BluetoothStatusChanged instead of a state change; RunAudioUpdate sets it false while the
        /// update runs.
        /// </summary>
        private bool _firmwareUpdaterComplete                           = true;

        private bool _firmwareUpdaterFailed                             = false;

        private bool _audioImageProcessingComplete                      = false;

        /// <summary>
        /// Set true only by the LastAudioBlockWrittenReceived handler. UpdateAudioImage overwrites
        /// it with the updater's completion, so a failed upload makes the next pass ask the toy for
        /// its block again.
        /// </summary>
        private bool _toyAudioBlockReceived                             = false;

        /// <summary>
        /// Header CRC and block index reported by the toy. SetProgress compares them with
        /// _generatedHeaderCrc and _lastImageBlock to choose where the upload resumes.
        /// </summary>
        private uint _toyAudioHeaderCRC                                 = 0;

        private uint _lastToyAudioBlock                                 = 0;

        /// <summary>
        /// CRC computed locally over the image's blocks up to the toy's reported block, so it
        /// matches _toyAudioHeaderCRC only when the toy holds the same data.
        /// </summary>
        private uint _generatedHeaderCrc                                = 0;

        private uint _lastImageBlock                                    = 0;

        /// <summary>
        /// Last progress value raised, kept so that a retried upload can continue from it instead
        /// of restarting the bar.
        /// </summary>
        private float _lastProgress                                     = 0;

        /// <summary>
        /// Baseline from which the updater's own 0..1 progress is mapped onto the remaining range.
        /// </summary>
        private float _progressAtStart                                  = 0;

        private uint _languageCode                                      = 0;

        /// <summary>
        /// Upload paths are refilled by SetImagePaths on every attempt; a null or empty path counts
        /// as nothing to send for that part.
        /// </summary>
        private string _audioNordicPath                                 = null;

        private string _audioImagePath                                  = null;

        private string _animationDataPath                               = null;

        private string _animationDataMapPath                            = null;

        /// <summary>
        /// Last upload state raised; it is raised again when Bluetooth comes back during an update.
        /// </summary>
        private UpdateState _state                                      = UpdateState.AudioNoric;

        public override event EventHandler<BooleanEventArgs> BluetoothStatusChanged;

        public override event EventHandler<FloatEventArgs> ProgressUpdated;

        public override event EventHandler<EventArgs> UpdateComplete;

        public override event EventHandler<UpdateStateEventArgs> UpdateStateChanged;

        private void Start()
        {
            Debug.Log(WifiHelper.GetWifiSSID());
        }

        /// <summary>
        /// A pending language or the toy's audio update flag makes the update critical; an invalid
        /// CRC alone makes it required but not critical.
        /// </summary>
        public override bool IsUpdateCritical()
        {
            return (_toyData.AudioUpdateFlagSet || string.IsNullOrEmpty(_toyData.PendingLanguage) == false);
        }

        public override bool IsUpdateRequired()
        {
            return IsAudioCrcInvalid() || 
                string.IsNullOrEmpty(_toyData.PendingLanguage) == false || 
                _toyData.AudioUpdateFlagSet;
        }

        /// <summary>
        /// Used once the device is on the toy's network: reports AudioImage and lets the running
        /// updater continue past its interrupt wait.
        /// </summary>
        public void WaitForInterrupt()
        {
            UpdateStateChanged.Raise(this, new UpdateStateEventArgs(UpdateState.AudioImage));
            _state = UpdateState.AudioImage;
            _toyUpdater.WaitforInterrupt();
        }

        public override void StartUpdate()
        {
            UpdateStateChanged.Raise(this, new UpdateStateEventArgs(UpdateState.ProcessAudioFiles));

            // Both adapters must be assigned before Subscribe, which attaches a handler to
            // _toyAdapter.
            _toyBoxAdapter = ToyBoxAdapterSingleton.Instance;
            _toyAdapter = LMQToyAdapterBehaviour.Instance;

            // CRCs up to 9 are used as they are and larger ones are divided by ten, e.g. 7 gives 7
            // and 53 gives 5.
            _languageCode = _toyData.AudioCRC <= 9 ? 
                _toyData.AudioCRC : _toyData.AudioCRC / 10;

            Subscribe();

            _state = UpdateState.AudioNoric;

            ProgressUpdated.Raise(this, new FloatEventArgs(0.0f));
            StartCoroutine(RunAudioUpdate());
        }

        private IEnumerator RunAudioUpdate()
        {
            // Defers the work by one frame, so StartUpdate returns before any step runs.
            yield return null;

            // Defaults to the current CRC, so with neither asset present no CRC write happens.
            uint newAudioCRC = _toyData.AudioCRC;

            //get the new crc
            if (_assetManager.AssetData(SEPARATED_IMAGE_FILENAME) != null)
            {
                // uint.Parse throws if the metadata value is not a valid unsigned number, which
                // ends this coroutine.
                newAudioCRC = uint.Parse(_assetManager.AssetData(SEPARATED_IMAGE_FILENAME).MetaDataValue(AUDIO_CRC_META_KEY));
            }
            else if (_assetManager.AssetData(AUDIO_IMAGE_FILENAME) != null)
            {
                newAudioCRC = uint.Parse(_assetManager.AssetData(AUDIO_IMAGE_FILENAME).MetaDataValue(AUDIO_CRC_META_KEY));
            }
            
            // Clearing these forces at least one full pass and re-runs audio processing for this
            // update.
            _audioImageProcessingComplete = false;
            _firmwareUpdaterComplete = false;
            _firmwareUpdaterFailed = false;

            // Every pass re-checks connection and plug-in state, because either can be lost while
            // a step is waiting.
            while(!_firmwareUpdaterComplete)
            {
                yield return new WaitForEndOfFrame();

                if (!_connectionEvent.ToyConnected)
                {
                    Debug.Log("CONNECTING");
                    yield return StartCoroutine(ConnectAndCollectToyData());
                    Debug.Log("CONNECTING COMPLETE");
                }
                
                // A toy in RawMotor state counts as not plugged in, even if the plug-in behaviour
                // says otherwise.
                bool toyPluggedIn = _toyAdapter.State != ToyState.RawMotor && _pluginStateBehaviour.PluggedIn;
                if (!toyPluggedIn)
                {
                    Debug.Log("VERIFYING PLUGIN");
                    yield return StartCoroutine(VerifyPluginState());
                    Debug.Log("PLUGIN VERIFIED");
                    toyPluggedIn = true;
                }

				// The CRC is written only when the main app is not corrupt.
				if (!_toyData.MainAppCorrupt && _toyData.AudioCRC != newAudioCRC)
				{
					yield return StartCoroutine(SetAudioCRC(newAudioCRC, 2f));
				}

                if (!_audioImageProcessingComplete)
                {
                    Debug.Log("PROCESSING AUDIO FILES");
                    yield return StartCoroutine(ProcessAudioFiles());
                    Debug.Log("AUDIO FILE PROCESSING COMPLETE");
                }

                // When disconnected or when the main app is corrupt, no block is requested and no
                // upload runs, so the loop simply goes round again.
                if (_connectionEvent.ToyConnected && !_toyData.MainAppCorrupt && !_toyAudioBlockReceived)
                {
                    Debug.Log("GETTING LAST AUDIO BLOCK");
                    yield return StartCoroutine(GetLastAudioBlockWritten());
                    Debug.Log("RECEIVED LAST AUDIO BLOCK");
                }

                if (!_firmwareUpdaterComplete && _toyAudioBlockReceived)
                {
                    Debug.Log("STARTING IMAGE UPLOAD");
                    yield return StartCoroutine(UpdateAudioImage());
                }
            }
            
			// Progress drops back to 0 on completion. Clearing PendingLanguage lets
			// IsUpdateCritical and IsUpdateRequired turn false unless a flag or bad CRC remains.
			_lastProgress = 0;
			ProgressUpdated.Raise(this, new FloatEventArgs(0));
            _assetManager.DeleteAsset(AUDIO_IMAGE_FILENAME);
            _toyData.PendingLanguage = null;
            Cleanup();
            UpdateComplete.Raise(this, EventArgs.Empty);
        }

        /// <summary>
        /// Repeats write-then-read every secondsBetweenCheck seconds until _toyData.AudioCRC equals
        /// crc. It returns at once, without a match, when the adapter is not in FForce state.
        /// </summary>
        private IEnumerator SetAudioCRC(uint crc, float secondsBetweenCheck)
        {
            while(_toyData.AudioCRC != crc && _toyAdapter.State == ToyState.FForce)
            {
                _toyAdapter.SetAudioCRC(crc);
                _toyAdapter.RequestAudioCRC();
                yield return new WaitForSeconds(secondsBetweenCheck);
            }
        }

        /// <summary>
        /// Reprocesses until the AudioProcessingComplete handler sets the flag. Leaving FForce ends
        /// it early with the flag still false, so the next pass tries again.
        /// </summary>
        private IEnumerator ProcessAudioFiles()
        {
            _audioImageProcessingComplete = false;
    
            while(!_audioImageProcessingComplete && _toyAdapter.State == ToyState.FForce)
            {
                yield return StartCoroutine(_imageUtil.ProcessImageFiles(_toyData.PendingLanguage));
            }
        }

        private IEnumerator GetLastAudioBlockWritten()
        {
            _toyAudioBlockReceived = false;

            // Needs the AUDIO_IMAGE_FILENAME asset to exist. The request is repeated every second
            // until the toy answers or leaves FForce.
            _lastImageBlock = _imageUtil.GetLastBlock(_assetManager.AssetData(AUDIO_IMAGE_FILENAME).FilePath);
            uint imageCRC = _imageUtil.GenerateBlocksHeaderCRC(_assetManager.AssetData(AUDIO_IMAGE_FILENAME).FilePath, _lastImageBlock);
            while (!_toyAudioBlockReceived && _toyAdapter.State == ToyState.FForce)
            {
                _toyAdapter.RequestLastAudioBlockWritten(_lastImageBlock);
                yield return new WaitForSeconds(1.0f);
            }

            if (_toyAudioBlockReceived)
            {
                // Hashes the local image only up to the block the toy reported, so SetProgress can
                // tell whether the toy's blocks match this image.
                _generatedHeaderCrc = _imageUtil.GenerateBlocksHeaderCRC(_assetManager.AssetData(AUDIO_IMAGE_FILENAME).FilePath, _lastToyAudioBlock);
            }
        }
        
        private IEnumerator UpdateAudioImage()
        {
            _firmwareUpdaterComplete = false;
            _firmwareUpdaterFailed = false;

            uint startingBlock = 0;

            while (!_firmwareUpdaterComplete && !_firmwareUpdaterFailed)
            {
                // Paths must be set before SetProgress, which may null _audioImagePath and reads
                // the Nordic path.
                SetImagePaths();

                startingBlock = SetProgress();

                // With nothing to send, the update is marked complete, which also ends
                // RunAudioUpdate's loop.
                if (DataPathsAreNull())
                {
                    Debug.Log("AUDIO UPDATE PATHS ARE NULL. COMPLETING UPDATE");
                    _firmwareUpdaterComplete = true;
                    yield break;
                }

                yield return StartCoroutine(UpdateAudio(startingBlock));
            }

            // After a failure this is false, so RunAudioUpdate asks for the toy's last block again
            // before retrying.
            _toyAudioBlockReceived = _firmwareUpdaterComplete;
        }

        /// <summary>
        /// When the toy already holds the full image with a matching header CRC and no update flag,
        /// the image upload is dropped and progress is 1. Otherwise it resumes from the toy's block
        /// if the CRCs match, or from block 0.
        /// </summary>
        private uint SetProgress()
        {
            uint startingBlock = 0;

            if (_lastToyAudioBlock == _lastImageBlock && _generatedHeaderCrc == _toyAudioHeaderCRC && _toyData.AudioUpdateFlagSet == false)
            {
                _audioImagePath = null;
                _lastProgress = 1f;
                _progressAtStart = 1f;
            }
            else
            {
                // A toy in RawMotor state discards earlier progress.
                _lastProgress = _toyAdapter.State == Sytavan.ToyState.RawMotor ? 0f : _lastProgress;
                startingBlock = _toyAudioHeaderCRC != _generatedHeaderCrc ? 0 : _lastToyAudioBlock;

                float nordicProgress = string.IsNullOrEmpty(_animationDataPath) == false ? 0.1f : 0;
                nordicProgress = string.IsNullOrEmpty(_audioNordicPath) == false ? 0.15f : 0;

                // Earlier progress wins so the bar does not jump back on a retry. With none, e.g.
                // block 50 of 200 with a Nordic path gives 0.25 - 0.15 = 0.10.
                _progressAtStart = _lastProgress  > 0f ? 
                    _lastProgress : ((float)startingBlock / (float)_lastImageBlock) - nordicProgress;

                // Keeps the baseline in 0..1, e.g. block 10 of 200 with a Nordic path gives -0.10,
                // which becomes 0.
                _progressAtStart = Mathf.Clamp(_progressAtStart, 0f, 1f);
            }

            return startingBlock;
        }

        /// <summary>
        /// A new ToyUpdater is built for every attempt. The wait ends when its completion or
        /// failure handler sets a flag; the updater is then unsubscribed and disposed.
        /// </summary>
        private IEnumerator UpdateAudio(uint startingBlock)
        {
            _firmwareUpdaterFailed = false;
            _firmwareUpdaterComplete = false;

            InterruptableYieldInstruction waitForToyUpdater = new InterruptableYieldInstruction();
            waitForToyUpdater.OnKeepWaiting += (i) => { i.Stop(_firmwareUpdaterComplete || _firmwareUpdaterFailed); };

            _toyUpdater = new ToyUpdater();
            // Subscribed before StartUpload so no early progress or completion event is missed.
            SubscribeToToyUpdater(_toyUpdater);

            SendStateChangeNotification();

            Debug.Log(string.Format("STARTING UPDATER: NORDIC: {0}, ANIMATION DATA: {1}, ANIMATION DATA MAP: {2}, STARTING BLOCK: {3}, AUDIO IMAGE {4}",
                                    (string.IsNullOrEmpty(_audioNordicPath) == false),
                                    (string.IsNullOrEmpty(_animationDataPath) == false),
                                    (string.IsNullOrEmpty(_animationDataMapPath) == false),
                                    startingBlock,
                                    (string.IsNullOrEmpty(_audioImagePath) == false)));


            _toyUpdater.StartUpload(_audioNordicPath, 
                                    null, 
                                    _animationDataPath, 
                                    _animationDataMapPath, 
                                    startingBlock, 
                                    _audioImagePath);

            yield return waitForToyUpdater;

            UnsubscribeFromToyUpdater(_toyUpdater);

            _toyUpdater.Dispose();
        }

        private void SendStateChangeNotification()
        {
            // A Nordic path means the Nordic part goes first, so that state is reported; otherwise
            // AudioImage.
            if (string.IsNullOrEmpty(_audioNordicPath) == false)
            {
                UpdateStateChanged.Raise(this, new UpdateStateEventArgs(UpdateState.AudioNoric));
            }
            else //Audio
            {
                UpdateStateChanged.Raise(this, new UpdateStateEventArgs(UpdateState.AudioImage));
            }
        }

        private bool DataPathsAreNull()
        {
            // The Nordic path is not part of this test, so a pass with only a Nordic path counts
            // as nothing to upload.
            return (
                string.IsNullOrEmpty(_animationDataPath) &&
                string.IsNullOrEmpty(_animationDataMapPath) &&
                string.IsNullOrEmpty(_audioImagePath)
                );
        }

        private void SetImagePaths()
        {
            // The Nordic path is set only when its asset exists and the toy's Nordic version
            // differs.
            _audioNordicPath = IsAudioNordicLoaded() == false && _assetManager.AssetData(AUDIO_NORDIC_FILENAME) != null ?
                _assetManager.AssetData(AUDIO_NORDIC_FILENAME).FilePath : null;

            // Assumes the image asset exists.
            _audioImagePath = _assetManager.AssetData(AUDIO_IMAGE_FILENAME).FilePath;                

            AssetData animationData = _assetManager.AssetData(ANIMATION_DATA_FILENAME);
            // Without an animation asset, the animation paths keep their values from earlier
            // passes.
            if (animationData != null)
            {
                _animationDataPath = null;
                _animationDataMapPath = null;

                uint prerelease = uint.Parse(animationData.MetaDataValue(ANIMATION_VERSION_META_KEY));
                // Animation data and its map are sent together, only on a version mismatch or when
                // the toy's animation flag is set.
                if (prerelease != _toyData.AnimationVersion || _toyData.AnimationUpdateFlagSet)
                {
                    _animationDataPath = animationData.FilePath;
                    _animationDataMapPath = _assetManager.AssetData(ANIMATION_DATA_MAP_FILENAME).FilePath;
                }
            }
        }

        private bool IsAudioNordicLoaded()
        {
            if (_assetManager.AssetData(AUDIO_NORDIC_FILENAME) != null)
            {
                return VersionUtils.SemverEquals(_toyData.NordicVersion, new Semver(_assetManager.AssetData(AUDIO_NORDIC_FILENAME).MetaDataValue(VERSION_META_KEY)));
            }
            else
            {
                // With no Nordic asset, the toy counts as loaded only when its Nordic major
                // version is 3.
                return _toyData.NordicVersion.Major == 3;
            }
        }

        private void _toyAdapter_LastAudioBlockWrittenReceived(object sender, LastAudioBlockReceived e)
        {
            // Runs on the toy adapter's event. It fills the fields that GetLastAudioBlockWritten
            // polls and SetProgress compares.
            _lastToyAudioBlock = e.Block;
            _toyAudioHeaderCRC = e.CRC;
            _toyAudioBlockReceived = true;
        }

        private void Cleanup()
        {
            Unsubscribe();
        }

        private bool IsAudioCrcInvalid()
        {
            // Values 0 to 8 count as invalid.
            if (_toyData.AudioCRC < 9)
            {
                return true;
            }

            return false;
        }

        private void _toyUpdater_UpdateComplete(object sender, EventArgs e)
        {
            Debug.Log("UPDATE COMPLETE");
            _firmwareUpdaterComplete = true;
        }

        private void _toyUpdater_UpdateFailed(object sender, EventArgs e)
        {
            Debug.Log("UPDATER FAILED");
            _firmwareUpdaterFailed = true;
        }

        private void _toyUpdater_ProgressUpdated(object sender, FloatEventArgs e)
        {
            // Maps updater progress onto the part left after the baseline, e.g. a start of 0.4 and
            // an updater value of 0.5 give 0.4 + 0.5 × 0.6 = 0.7; anything above 0.995 snaps to 1.
            float progress = _progressAtStart + e.Value * (1.0f - _progressAtStart);
            if (progress > 0.995f)
            {
                progress = 1.0f;
            }

            _lastProgress = progress;
            ProgressUpdated.Raise(this, new FloatEventArgs(progress));
        }

        private void _connectionEvent_OnBluetoothEnabled()
        {
            // During an update the current state is raised again instead of a plain Bluetooth
            // status.
            if (!_firmwareUpdaterComplete)
            {
                UpdateStateChanged.Raise(this, new UpdateStateEventArgs(_state));
            }
            else 
            {
                BluetoothStatusChanged.Raise(this, new BooleanEventArgs(true));
            }
        }

        private void _connectionEvent_OnBlueoothDisabled()
        {
            BluetoothStatusChanged.Raise(this, new BooleanEventArgs(false));
        }

        private void _toyUpdater_BluetoothStatusChanged(object sender, FirmwareUpdater.BluetoothStateChangedArgs e)
        {
            // Mirrors the updater's Bluetooth state into the shared connection event.
            _connectionEvent.BluetoothState = e.Enabled ? BluetoothState.Enabled : BluetoothState.Disabled;
        }

        private void _toyUpdater_WaitingForInterrupt(object sender, EventArgs e)
        {
            // The SSID is compared with surrounding double quotes trimmed. On a match the wait is
            // released; otherwise WaitingForInterrupt is raised and the updater keeps waiting.
            if(WifiHelper.GetWifiSSID().Trim('"') == _toyData.NetworkName)
            {
                 WaitForInterrupt();
            }
            else {
                 UpdateStateChanged.Raise(this, new UpdateStateEventArgs(UpdateState.WaitingForInterrupt));
            }
           
            
        }

        private void _imageUtil_AudioProcessingComplete(object sender, EventArgs e)
        {
            _audioImageProcessingComplete = true;
        }

        private void OnDestroy()
        {
            // Removes subscriptions if the component is destroyed mid-update.
            Cleanup();
        }

        private void SubscribeToToyUpdater(ToyUpdater toyUpdater)
        {
            // Removing first means a repeated subscribe never attaches the handlers twice.
            UnsubscribeFromToyUpdater(toyUpdater);

            toyUpdater.UpdateComplete += _toyUpdater_UpdateComplete;
            toyUpdater.UpdateFailed += _toyUpdater_UpdateFailed;
            toyUpdater.ProgressUpdated += _toyUpdater_ProgressUpdated;
            toyUpdater.BluetoothStatusChanged += _toyUpdater_BluetoothStatusChanged;
            toyUpdater.WaitingForInterrupt += _toyUpdater_WaitingForInterrupt;
        }

        private void UnsubscribeFromToyUpdater(ToyUpdater toyUpdater)
        {
            if (toyUpdater != null)
            {
                toyUpdater.UpdateComplete -= _toyUpdater_UpdateComplete;
                toyUpdater.UpdateFailed -= _toyUpdater_UpdateFailed;
                toyUpdater.ProgressUpdated -= _toyUpdater_ProgressUpdated;
                toyUpdater.BluetoothStatusChanged -= _toyUpdater_BluetoothStatusChanged;
                toyUpdater.WaitingForInterrupt -= _toyUpdater_WaitingForInterrupt;
            }
        }

        private void Subscribe()
        {
            // Removing first stops handlers doubling when StartUpdate runs more than once.
            Unsubscribe();

            _toyAdapter.LastAudioBlockWrittenReceived += _toyAdapter_LastAudioBlockWrittenReceived;

            _connectionEvent.OnBluetoothEnabled.AddListener(_connectionEvent_OnBluetoothEnabled);
            _connectionEvent.OnBluetoothDisabled.AddListener(_connectionEvent_OnBlueoothDisabled);

            _imageUtil.AudioProcessingComplete += _imageUtil_AudioProcessingComplete;
        }

        private void Unsubscribe()
        {
            // Null checks let Cleanup run from OnDestroy even when StartUpdate never ran and the
            // adapter was never assigned.
            if (_toyAdapter != null)
            {
                _toyAdapter.LastAudioBlockWrittenReceived -= _toyAdapter_LastAudioBlockWrittenReceived;
            }

            if (_imageUtil != null)
            {
                _imageUtil.AudioProcessingComplete -= _imageUtil_AudioProcessingComplete;
            }

            if (_connectionEvent != null)
            {
                _connectionEvent.OnBluetoothEnabled.RemoveListener(_connectionEvent_OnBluetoothEnabled);
                _connectionEvent.OnBluetoothDisabled.RemoveListener(_connectionEvent_OnBlueoothDisabled);
            }
        }
    }
}
