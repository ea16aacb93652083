/*
 * Drives a firmware and data upload to a toy through a FirmwareUpdater and republishes its
 * progress and outcome as this class's own events. StartUpload records the file paths and the toy
 * name. If the toy is still connected, it first disconnects and waits for a deliberate put-away of
 * that same toy before it creates the updater. StartFirmwareUpdater pauses NativeBridge. The
 * updater's success and failure callbacks both run CleanUp, which detaches handlers, disposes the
 * updater and resumes NativeBridge, so each Pause is matched by a Resume.
 */
using UnityEngine;
using System;
using System.IO;
using SytavanFirmwareUpdater;
using Sytavan.Bridge;
using Cars.IO.Utils;
using Cars.Connection;
using Cars.ToyAdapter;

using Cars.Utils;

namespace Cars.ToyData.Updaters
{
    public class ToyUpdater : System.IDisposable
    {
        #region Events
        
        /// <summary>
        /// Carries the updater's progress value through unchanged, wrapped in a FloatEventArgs.
        /// </summary>
        public event EventHandler<FloatEventArgs> ProgressUpdated = null;
        public event EventHandler<EventArgs> UpdateComplete = null;
        public event EventHandler<EventArgs> UpdateFailed = null;
        public event EventHandler<EventArgs> WaitingForInterrupt = null;
        public event EventHandler<FirmwareUpdater.BluetoothStateChangedArgs> BluetoothStatusChanged = null;

        #endregion Events

        #region Fields

        /// <summary>
        /// A new updater is created on each StartFirmwareUpdater call, and the field is null before
        /// the first call; WaitforInterrupt needs that call to have happened.
        /// </summary>
        private FirmwareUpdater _updater;
        private ILMQToyAdapter _toyAdapter;
        private IToyBoxAdapter _toyBoxAdapter;
        private float _previousProgress;
        private string _toyName;            // Name of toy we are updating
        private string _stPath;             // Optional, Path to the passthrough firmware for the st chip
        private string _nordicPath;         // Optional, Path to the main firmware for the nordic chip
        private string _animDataPath;       // Optional, Path to the animation data
        private string _animDataMapPath;    // Optional, Path to the animation data map
        private string _audioPath;          // Optional, Path to the audio data
        private uint _lastAudioBlockWritten; // for resuming a suspended audio block upload
        /// <summary>
        /// True from the moment a disconnect is requested until the matching put-away arrives;
        /// Handle_ToyPutAway ignores events while it is false.
        /// </summary>
        private bool _pendingFirmwareUpdate;

        #endregion Fields

        /// <summary>
        /// Both adapters are taken from their singleton instances once, at construction, and every
        /// later call uses these references.
        /// </summary>
        public ToyUpdater()
        {
            _toyAdapter = SingletonBehaviour<LMQToyAdapterBehaviour>.Instance;
            _toyBoxAdapter = SingletonBehaviour<ToyBoxAdapterSingleton>.Instance;
        }

        #region Updater Callbacks

        /// <summary>
        /// Every argument is optional, and a null path is handed to the updater as is;
        /// lastAudioBlock becomes the updater's StartingBlock, so an audio upload can continue from
        /// that block.
        /// </summary>
        public void StartUpload(string nordicPath = null,
            string stPath = null,
                 string animDataPath = null,
                 string animDataMapPath = null,
                 uint lastAudioBlock = 0,
                  string robotAudioPath = null )
        {
            _nordicPath = nordicPath;
            _stPath = stPath;
            _animDataPath = animDataPath;
            _animDataMapPath = animDataMapPath;
            _audioPath = robotAudioPath;
            _lastAudioBlockWritten = lastAudioBlock;
           
            // Prefers the live adapter's name and falls back to the last connected toy, so an
            // update can target a toy that is already disconnected.
            _toyName = !string.IsNullOrEmpty(_toyAdapter.Name) ? _toyAdapter.Name : _toyBoxAdapter.LastConnectedToyName;

            // Without a name there is no toy to update, so the run fails before any disconnect,
            // pause or updater creation.
            if (string.IsNullOrEmpty(_toyName))
            {
                UpdateFailed.Raise();                
                return;
            }

            if (_toyAdapter.State == Sytavan.ToyState.NotConnected)
            {
                // Toy is already disconnected, lets go ahead and start the process.
                StartFirmwareUpdater();
            }
            else
            {
                DisconnectForUpdate();
            }
        }

        /// <summary>
        /// The handler is attached before Disconnect, so it is already in place if the put-away is
        /// raised while Disconnect runs.
        /// </summary>
        private void DisconnectForUpdate()
        {            
            _toyBoxAdapter.ToyPutAway += Handle_ToyPutAway;
            _pendingFirmwareUpdate = true;
            _toyName = _toyAdapter.Name;
            _toyAdapter.Disconnect();
        }

        private void StartFirmwareUpdater()
        {
            // Paused here and resumed only in CleanUp, after the updater succeeds or fails, or
            // when a caller runs CleanUp directly.
            NativeBridge.Pause();

            if (_updater != null)
            {
                _updater.Dispose();
            }

            // The updater is created from the resolved toy name, which must be set before this
            // point.
            _updater = new FirmwareUpdater(_toyName);

            // set firmware paths
            _updater.StUpdatePath = _stPath;
            _updater.NordicUpdatePath = _nordicPath;
            _updater.AnimationDataPath = _animDataPath;
            _updater.AnimationDataMapPath = _animDataMapPath;
            _updater.AudioUpdatePath = _audioPath; 
            _updater.StartingBlock = (int)_lastAudioBlockWritten;

            // Handlers are attached after the paths are set and before Start, so no event raised
            // by Start is missed.
            RegisterUpdaterEvents();

            // Start process
            _updater.Start();
        }

        /// <summary>
        /// Forwards the call to the current updater, so it can only be used after
        /// StartFirmwareUpdater has created one.
        /// </summary>
        public void WaitforInterrupt()
        {
            _updater.InterruptWait();
        }

        void _updater_WaitingForInterrupt(object sender, EventArgs e)
        {
            WaitingForInterrupt.Raise();
        }

        void _updater_BluetoothStateChanged(object sender, FirmwareUpdater.BluetoothStateChangedArgs e)
        {
            BluetoothStatusChanged.Raise(this, e);
        }

        /// <summary>
        /// CleanUp runs before UpdateComplete is raised, so listeners see the updater already
        /// disposed and NativeBridge resumed.
        /// </summary>
        void _updater_Succeeded(object sender, EventArgs e)
        {
            CleanUp();
            UpdateComplete.Raise(this, EventArgs.Empty);
        }

        /// <summary>
        /// Same teardown as on success; the failure details in e are not passed on.
        /// </summary>
        void _updater_Failed(object sender, FirmwareUpdater.FailedEventArgs e)
        {
            CleanUp();
            UpdateFailed.Raise(this, EventArgs.Empty);
        }

        void _updater_Progress(object sender, FirmwareUpdater.ProgressEventArgs e)
        {
            ProgressUpdated.Raise(this, new FloatEventArgs(e.Progress));
        }

        #endregion Updater Callbacks

        private void Handle_ToyPutAway(object sender, ToyPutAwayAdapterEventArgs e)
        {
            if(_pendingFirmwareUpdate == false) return; //causes exception below if you connect at least 2 toys 
            // Only a non-accidental put-away of the toy being updated starts the update, and the
            // handler detaches itself first so a later put-away cannot start a second run.
            if (e.Toy.Name == _toyName && !e.Accidental)
            {
                if (_toyBoxAdapter != null)
                {
                    _toyBoxAdapter.ToyPutAway -= Handle_ToyPutAway;
                }
                _pendingFirmwareUpdate = false;
                StartFirmwareUpdater();
            }
        }

        /// <summary>
        /// Unregistering first means each handler is attached at most once to the current updater.
        /// </summary>
        private void RegisterUpdaterEvents()
        {
            UnregisterUpdaterEvents();

            _updater.Succeeded += _updater_Succeeded;
            _updater.Failed += _updater_Failed;
            _updater.Progress += _updater_Progress;
            _updater.WaitingForInterrupt += _updater_WaitingForInterrupt;
            _updater.BluetoothStateChanged += _updater_BluetoothStateChanged;
        }

        private void UnregisterUpdaterEvents()
        {
            if (_updater != null)
            {            
                _updater.Succeeded -= _updater_Succeeded;
                _updater.Failed -= _updater_Failed;
                _updater.Progress -= _updater_Progress;
                _updater.WaitingForInterrupt -= _updater_WaitingForInterrupt;
                _updater.BluetoothStateChanged -= _updater_BluetoothStateChanged;
            }
        }

        /// <summary>
        /// Public teardown shared by the success and failure paths: it detaches from the updater
        /// and the toy box, clears the firmware and animation paths, disposes the updater, ends the
        /// native updater core and resumes NativeBridge.
        /// </summary>
        public void CleanUp()
        {
            UnregisterUpdaterEvents();

            _stPath = null;
            _nordicPath = null;
            _animDataPath = null;
            _animDataMapPath = null;

            Dispose();

            
            if (_toyBoxAdapter != null)
            {
                _toyBoxAdapter.ToyPutAway -= Handle_ToyPutAway;
            }

            FirmwareUpdaterCoreBridge.FinalFirmwareUpdaterCore();
            NativeBridge.Resume();
        }

        public void Dispose()
        {
            if (_updater != null)
            {
            _updater.Dispose();
        }
    }
    }
}
