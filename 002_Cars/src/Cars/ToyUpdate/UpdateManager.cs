/*
 * Drives the sequence that connects to a toy and updates it. StartUpdateProcess caches the
 * adapters, subscribes to events and starts a coroutine. The coroutine waits for Bluetooth and
 * searches for a toy, giving each search 20 seconds. It then waits for the toy's version data and,
 * when needed, runs a content fetch-and-download. When the sequence ends, UpdateToy starts the
 * first strategy that reports an update required. When that strategy completes, the connection
 * sequence runs again, so strategies chain until none is required and the state becomes Complete.
 * Boolean flags shared by the coroutine and the event handlers carry progress across yields.
 */
#region Namespaces

using System;
using System.IO;
using Cars.Connection;
using Cars.Connection.Strategies;
using Cars.ToyAdapter;
using Cars.Utils;
using Cars.ContentManagement;
using Cars.CustomYieldInstructions;
using Cars.ToyData;
using Cars.ToyUpdate.Strategies;
using Sytavan;
using UnityEngine;
using Cars.App;

#endregion

namespace Cars.ToyUpdate
{
    /// <summary>
    /// StartUpdateProcess must run before anything else, because Subscribe and the coroutine
    /// dereference the adapters it assigns.
    /// </summary>
    public class UpdateManager : MonoBehaviour
    {
        #region Exposed Fields

        /// <summary>
        /// Used to search for a toy only when _toyData has no ToyName.
        /// </summary>
        [SerializeField]
        private AbstractToyConnectionStrategy _connectionStrategy;

        /// <summary>
        /// Supplies the toy name, version data and corruption flag; its VersionsCollected event
        /// sets _toyDataCollected.
        /// </summary>
        [SerializeField]
        private ToyDataVersionProviderBehaviourContainer _toyData;

        /// <summary>
        /// Its Completed event, and in some cases its NetworkError event, set
        /// _fetchAndDownloadComplete, which ends the coroutine's fetch wait.
        /// </summary>
        [SerializeField]
        private ContentFetchAndDownload _fetchDownload;

        /// <summary>
        /// Order matters: UpdateToy starts the first entry whose IsUpdateRequired is true.
        /// IsAnUpdateRequired checks every entry for IsUpdateCritical.
        /// </summary>
        [SerializeField]
        private AbstractUpdateStrategy[] _updateStrategies;

        /// <summary>
        /// The coroutine's waits poll ToyConnected and BluetoothState on this object, and Subscribe
        /// attaches to its UnityEvents.
        /// </summary>
        [SerializeField]
        private ToyConnectionEvent _connectionEvent;

        /// <summary>
        /// Only languages this reports as supported need an app audio soundbank on disk.
        /// </summary>
        [SerializeField]
        private SupportedLanguageScriptableObject _supportedLanguageData;

        #endregion

        #region Private Variables

        private IToyBoxAdapter _toyBoxAdapter;
        private ILMQToyAdapter _toyAdapter;
        /// <summary>
        /// Non-null while a strategy runs; the end of the coroutine calls UpdateToy only while this
        /// is null.
        /// </summary>
        private AbstractUpdateStrategy _activeUpdateStrategy;

        /// <summary>
        /// Moves to CheckingForUpdates when a fetch starts, Updating when a strategy starts,
        /// ConnectingBetweenUpdates after a strategy completes, and Complete when no strategy needs
        /// to run.
        /// </summary>
        private UpdateManagerState _state = UpdateManagerState.Connecting;

        private BluetoothState _bluetoothState;
        private bool _toyDataCollected;
        private bool _fetchAndDownloadComplete;
        /// <summary>
        /// True from LookForToy until the coroutine ends, so a disconnect during a sequence does
        /// not start a second coroutine.
        /// </summary>
        private bool _connectingToToy;
        private bool _toyDisconnected;
        /// <summary>
        /// Once true, a later toy search raises ToyDisconnected instead of LookingForToys.
        /// </summary>
        private bool _initialConnectionMade;
        /// <summary>
        /// Forces a content fetch on the next pass regardless of state; it is cleared after a fetch
        /// wait ends.
        /// </summary>
        private bool _cmsCheckRequired;

        /// <summary>
        /// Directory and file names below are joined onto Application.persistentDataPath by the
        /// Do*Exist checks.
        /// </summary>
        private const string ANIMATION_MANIFEST_FILE_DIR = "LMQ_Animation";
        private const string ANIMATION_MANIFEST_FILE_NAME = "AnimationManifest.bin";
        private const string APP_DIR = "LMQ_App";
        private const string APP_AUDIO_DIR = "LMQ_AppAudio";
        private const string LOCALIZATION_SHEET_FILENAME = "LocalizationSheet.txt";
        private const string AK_LOCALIZATION_DATA_FILENAME = "AkEventLocalizationData.txt";
        private const string SOUNDBANK_FILENAME = "_Soundbank.bnk";

        #endregion

        #region Events

        /// <summary>
        /// Each event starts with an empty delegate, so its invocation list is never null even with
        /// no subscribers.
        /// </summary>
        public event EventHandler<EventArgs> LookingForToys = delegate { };
        public event EventHandler<EventArgs> ConnectingToToy = delegate { };
        public event EventHandler<EventArgs> ToyDisconnected = delegate { };
        public event EventHandler<EventArgs> CheckingForUpdates = delegate { };
        public event EventHandler<EventArgs> UpdatesComplete = delegate { };
        public event EventHandler<FloatEventArgs> ProgressUpdated = delegate { };
        public event EventHandler<BooleanEventArgs> BluetoothStatusChanged = delegate { }; 
        public event EventHandler<EventArgs> CriticalUpdatesRequired = delegate { };
        public event EventHandler<UpdateStateEventArgs> ActiveUpdateStateChanged = delegate { };

        #endregion

        #region Properties

        public UpdateManagerState State { get { return _state; } }

        #endregion

        #region MonoBehaviour Methods

        //////////// PUBLIC METHODS ////////////

        public void StartUpdateProcess()
        {
            _toyBoxAdapter = ToyBoxAdapterSingleton.Instance;
            _toyAdapter = LMQToyAdapterBehaviour.Instance;
            _bluetoothState = _connectionEvent.BluetoothState;

            // Makes the first pass fetch content; the Connecting state would request it as well.
            _cmsCheckRequired = true;

            // Subscribing before the coroutine starts means VersionsCollected and fetch events
            // raised during the sequence are seen.
            Subscribe();

            LookForToy();
        }

        private void LookForToy()
        {
            if (_connectingToToy)
            {
                return;
            }

            _connectingToToy = true;

            StartCoroutine(ConnectAndCollectToyData());
        }

        //////////// PRIVATE METHODS ////////////

        private void StartLookingForToys()
        {
            // A known toy name narrows the search to that toy; otherwise the serialized connection
            // strategy decides which toy to find.
            if (string.IsNullOrEmpty(_toyData.ToyName))
            {
                _toyBoxAdapter.LookForToys(_connectionStrategy);
            }
            else
            {
                _toyBoxAdapter.LookForToys(_toyData.ToyName);
            }
        }

        /// <summary>
        /// Each loop iteration is one pass: Bluetooth check, toy search, data collection, optional
        /// fetch, then the completion test. A pass that ends early because of a disconnect simply
        /// repeats the steps.
        /// </summary>
        private System.Collections.IEnumerator ConnectAndCollectToyData()
        {
            // Reset to Time.time at every search start so the 20-second timeout is measured per
            // search.
            float lookingStartTime = 0.0f;
            _toyDataCollected = false;
            bool connectionSequenceComplete = false;
            bool checkForUpdates = false;
            _fetchAndDownloadComplete = false;

            InterruptableYieldInstruction waitForBluetooth = new InterruptableYieldInstruction();
            // Each wait receives its end condition through Stop in its OnKeepWaiting handler, and
            // the coroutine resumes once that condition holds.
            waitForBluetooth.OnKeepWaiting += i => i.Stop(_connectionEvent.BluetoothState == BluetoothState.Enabled);

            InterruptableYieldInstruction waitForConnectionOrTimeout = new InterruptableYieldInstruction();
            // Example: a search started at Time.time 5.0 ends its wait at 25.0 if the toy has not
            // connected by then.
            waitForConnectionOrTimeout.OnKeepWaiting += i => i.Stop(_connectionEvent.ToyConnected || Time.time - lookingStartTime >= 20.0f);

            InterruptableYieldInstruction waitForDataCollection = new InterruptableYieldInstruction();
            waitForDataCollection.OnKeepWaiting += i =>
            {
                // A corrupt main app counts as collected, so this wait does not depend on
                // VersionsCollected and the sequence can move on to updates.
                _toyDataCollected = _toyData.MainAppCorrupt ? true : _toyDataCollected;

                // Losing the toy or Bluetooth also ends the wait, so the loop can re-evaluate from
                // the top on the next pass.
                bool toyDisconnectedOrBluetoothDisabled = !_connectionEvent.ToyConnected || _connectionEvent.BluetoothState != BluetoothState.Enabled;
                i.Stop(toyDisconnectedOrBluetoothDisabled || _toyDataCollected);
            };

            InterruptableYieldInstruction waitForUpdatesCheck = new InterruptableYieldInstruction();
            waitForUpdatesCheck.OnKeepWaiting += i =>
            {
                bool toyDisconnectedOrBluetoothDisabled = !_connectionEvent.ToyConnected || _connectionEvent.BluetoothState != BluetoothState.Enabled;
                i.Stop(toyDisconnectedOrBluetoothDisabled || _fetchAndDownloadComplete);
            };

            while (!connectionSequenceComplete)
            {
                yield return new WaitForEndOfFrame();

                // StartVersionCollection(true) is called on every pass where the toy is connected.
                // Setting _initialConnectionMade here makes a later search report a disconnect.
                if (_connectionEvent.ToyConnected)
                {
                    _toyData.StartVersionCollection(true);
                    _initialConnectionMade = true;
                }

                //////////// TOY CONNECTED AND BLUETOOTH DISABLED ////////////

                if (_connectionEvent.BluetoothState != BluetoothState.Enabled)
                {
                    Debug.Log("BLUETOOTH DISABLED");
                    BluetoothStatusChanged.Raise(this, new BooleanEventArgs(false));
                    // Blocks until Bluetooth is enabled, raising BluetoothStatusChanged with false
                    // before the wait and true after it.
                    yield return waitForBluetooth;
                    BluetoothStatusChanged.Raise(this, new BooleanEventArgs(true));
                }

                //////////// LOOKING FOR TOY ////////////

                if (_toyAdapter.State != ToyState.Connected &&
                    _toyAdapter.State != ToyState.Initialized &&
                    _toyAdapter.State != ToyState.Ready)
                {
                    Debug.Log("TOY STATE: " + _toyAdapter.State);
                    Debug.Log("LOOKING FOR TOY");

                    // Any running search is stopped before a fresh one starts, and the timeout
                    // clock restarts with it.
                    _toyBoxAdapter.StopLookingForToys();

                    StartLookingForToys();

                    lookingStartTime = Time.time;

                    // The first search announces LookingForToys. Later searches announce
                    // ToyDisconnected, except the search that follows a completed update strategy.
                    if (!_initialConnectionMade)
                    {
                        _initialConnectionMade = true;
                        LookingForToys.Raise(this, EventArgs.Empty);
                    }
                    else if (_state != UpdateManagerState.ConnectingBetweenUpdates)
                    {
                        ToyDisconnected.Raise(this, EventArgs.Empty);
                    }

                    // On timeout nothing else happens here; the toy is still not connected, so the
                    // next pass searches again.
                    yield return waitForConnectionOrTimeout;
                }

                //////////// COLLECT TOY DATA ////////////

                if (_connectionEvent.ToyConnected && !_toyDataCollected)
                {
                    Debug.Log("COLLECTING TOY DATA");

                    // Raised during data collection too, so listeners see the same status for
                    // collecting data and for checking the content server.
                    CheckingForUpdates.Raise(this, EventArgs.Empty);

                    yield return waitForDataCollection;
                }

                //////////// FETCH AND DOWNLOAD CONTENT (UPDATES) ////////////

                checkForUpdates = _state == UpdateManagerState.CheckingForUpdates || _state == UpdateManagerState.Connecting || _cmsCheckRequired;

                // checkForUpdates, computed just above, is true in the Connecting or
                // CheckingForUpdates state or when a fetch is forced. If the state is already
                // Complete, UpdateToy only raises UpdatesComplete. _connectingToToy is cleared
                // here because yield break skips the clearing after the loop.
                if (_connectionEvent.ToyConnected && _toyDataCollected && _state == UpdateManagerState.Complete)
                {
                    // already updated and running on startup
                    _connectingToToy = false;
                    UpdateToy();
                    yield break;
                }
                else if (_connectionEvent.ToyConnected && _toyDataCollected)
                {
                    // A fetch runs at most once per sequence; once _fetchAndDownloadComplete is
                    // true, later passes skip it.
                    if (checkForUpdates && !_fetchAndDownloadComplete)
                    {
                        Debug.Log("CHECKING CMS");

                        _fetchAndDownloadComplete = false;
                        _state = UpdateManagerState.CheckingForUpdates;
                        CheckingForUpdates.Raise(this, EventArgs.Empty);

                        // The wait below ends on Completed, on NetworkError while offline is
                        // allowed, or on loss of the toy or Bluetooth.
                        _fetchDownload.FetchAndDownload();

                        yield return waitForUpdatesCheck;
                        // Cleared even when the wait ended through a disconnect. The state is
                        // already CheckingForUpdates, so the next pass still fetches.
                        _cmsCheckRequired = false;
                    }
                }

                //////////// COMPLETION CHECK / RECONNECT ////////////

                bool connected = _connectionEvent.BluetoothState == BluetoothState.Enabled && _connectionEvent.ToyConnected;
                // Example: in ConnectingBetweenUpdates with no forced fetch, the sequence ends as
                // soon as Bluetooth is on, the toy is connected and its data is collected.
                if (checkForUpdates)
                {
                    connectionSequenceComplete = connected && _fetchAndDownloadComplete && _toyDataCollected;
                }
                else
                {
                    connectionSequenceComplete = connected && _toyDataCollected;
                }

                // Each pass also waits one frame here and one end-of-frame at the top of the loop.
                yield return null;
            }

            // Cleared only when the sequence ends (here or on the Complete path above) so
            // disconnect events during the sequence do not start a second coroutine.
            _connectingToToy = false;

            // UpdateToy runs only when no strategy is active.
            if (_activeUpdateStrategy == null)
            {
                Debug.Log("CHECKING UPDATE STRATEGIES");
                UpdateToy();
            }
        }

        private void _connectionEvent_OnBluetoothEnabled() {
            BluetoothStatusChanged.Raise(this, new BooleanEventArgs(true));
        }

        private void _connectionEvent_OnBluetoothDisabled() {
            BluetoothStatusChanged.Raise(this, new BooleanEventArgs(false));
        }

        /// <summary>
        /// A sequence already in progress handles reconnection itself, so a new search starts only
        /// when none is running.
        /// </summary>
        private void _connectionEvent_OnToyDisconnected() {
            ToyDisconnected.Raise(this, EventArgs.Empty);

            if (!_connectingToToy)
            {
                LookForToy();
            }
        }

        private void _toyBoxAdapter_ToyReady(object sender, ToyAdapterEventArgs e)
        {
            // Re-announces CheckingForUpdates only before any strategy has run; later states
            // ignore ToyReady.
            if (_state == UpdateManagerState.CheckingForUpdates || _state == UpdateManagerState.Connecting )
            {
                CheckingForUpdates.Raise(this, EventArgs.Empty);
            }
        }

        private void _toyBoxAdapter_Connecting(object sender, StringEventArgs e)
        {
            if (_state == UpdateManagerState.Connecting)
            {
                ConnectingToToy.Raise(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Picked up by the coroutine's data-collection wait on its next poll.
        /// </summary>
        private void _toyData_VersionsCollected(object sender, EventArgs e)
        {
            _toyDataCollected = true;
        }

        /// <summary>
        /// Example: with strategies [A, B], A not required and B required, the state becomes
        /// Updating and B starts. After B completes, a new sequence calls this again, and A is
        /// checked first once more.
        /// </summary>
        private void UpdateToy()
        {
            if (_state == UpdateManagerState.Complete)
            {
                UpdatesComplete.Raise(this, EventArgs.Empty);
                return;
            }

            for (int i = 0; i < _updateStrategies.Length; i++)
            {
                if (_updateStrategies[i].IsUpdateRequired())
                {
                    _state = UpdateManagerState.Updating;
                    StartUpdateStrategy(_updateStrategies[i]);
                    return;
                }
            }

            _state = UpdateManagerState.Complete;
            UpdatesComplete.Raise(this, EventArgs.Empty);
        }

        private void StartUpdateStrategy(AbstractUpdateStrategy strategy)
        {
            // While a strategy runs, the manager's own handlers are removed, so connection,
            // Bluetooth and fetch events reach listeners only through the strategy's forwarded
            // events.
            Unsubscribe();

            UnsubscribeFromActiveUpdateStrategy();

            _activeUpdateStrategy = strategy;
            
            SubscribeToActiveStrategy();

            _activeUpdateStrategy.StartUpdate();
        }

        private void _fetchDownload_Completed(object sender, EventArgs e)
        {
            _fetchAndDownloadComplete = true;
        }

        /// <summary>
        /// Requires the app directory plus both localization files inside it.
        /// </summary>
        private bool DoLocalizationFilesExist()
        {
            string appDir = Path.Combine(Application.persistentDataPath, APP_DIR);
            string akLocFile = Path.Combine(appDir, AK_LOCALIZATION_DATA_FILENAME);
            string lqmLocFile = Path.Combine(appDir, LOCALIZATION_SHEET_FILENAME);

            return Directory.Exists(appDir) && File.Exists(akLocFile) && File.Exists(lqmLocFile);
        }

        /// <summary>
        /// Requires the animation directory and its manifest file.
        /// </summary>
        private bool DoAnimationFilesExist()
        {
            string animDir = Path.Combine(Application.persistentDataPath, ANIMATION_MANIFEST_FILE_DIR);
            string animManifestFile = Path.Combine(animDir, ANIMATION_MANIFEST_FILE_NAME);
            return Directory.Exists(animDir) && File.Exists(animManifestFile);
        }

        /// <summary>
        /// Every Chinese variant maps to ChineseSimplified. An unsupported language returns true,
        /// so it never forces an update. Example: English on Android checks
        /// LMQ_AppAudio/Android/English_Soundbank.bnk. Any platform other than iPhone uses the
        /// Android folder.
        /// </summary>
        private bool DoAppAudioFilesExist()
        {
            SystemLanguage currentLanguage = Application.systemLanguage;
            if (currentLanguage == SystemLanguage.Chinese || currentLanguage == SystemLanguage.ChineseSimplified ||
               currentLanguage == SystemLanguage.ChineseTraditional) {

                currentLanguage = SystemLanguage.ChineseSimplified;
            }
            if (!_supportedLanguageData.IsLanguageSupported(currentLanguage)) {
                return true;
            }
            string appAudioDir = Path.Combine(Application.persistentDataPath, APP_AUDIO_DIR);
            string directory = Application.platform != RuntimePlatform.IPhonePlayer ? "Android" : "IOS";
            directory = Path.Combine(appAudioDir, directory);
            string soundbankFile = Path.Combine(directory, currentLanguage + SOUNDBANK_FILENAME);
            return Directory.Exists(appAudioDir) && File.Exists(soundbankFile);
        }

        /// <summary>
        /// Used only on a network error, to decide whether the app can proceed offline. It returns
        /// true for a corrupt main app, a zero ST version, missing local files, or any strategy
        /// marked critical.
        /// </summary>
        private bool IsAnUpdateRequired()
        {
            if (_toyData.MainAppCorrupt || VersionUtils.IsSemverZero(_toyData.StVersion))
            {
                return true;
            }

            if (!DoLocalizationFilesExist() || !DoAnimationFilesExist() || !DoAppAudioFilesExist())
            {
                return true;
            }

            for (int i = 0; i < _updateStrategies.Length; i++)
            {
                if (_updateStrategies[i].IsUpdateCritical())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// When an update is required, the fetch wait stays open: CriticalUpdatesRequired is raised
        /// and the fetch retries once the network is enabled. Otherwise, if the toy is Connected or
        /// Ready, the fetch counts as done so the sequence can finish offline. In any other state,
        /// such as Initialized, nothing changes and the wait continues.
        /// </summary>
        private void _fetchDownload_NetworkError(object sender, EventArgs e)
        {
            if (IsAnUpdateRequired())
            {
                CriticalUpdatesRequired.Raise(this, EventArgs.Empty);
                _fetchDownload.FetchWhenNetworkEnabled();
                return;
            }

            if (_toyAdapter.State == ToyState.Connected || _toyAdapter.State == ToyState.Ready)
            {
                _fetchAndDownloadComplete = true;
                return;
            }
        }

        private void _activeUpdateStrategy_UpdateStateChanged(object sender, UpdateStateEventArgs e)
        {
            ActiveUpdateStateChanged.Raise(this, e);
        }

        /// <summary>
        /// Restores the manager's subscriptions and starts a new sequence. The strategy is set to
        /// null before LookForToy so that the end of the sequence calls UpdateToy again.
        /// </summary>
        private void _activeUpdateStrategy_UpdateComplete(object sender, EventArgs e)
        {
            //////////// UNSUBSCRIBE FROM EVENTS ////////////

            UnsubscribeFromActiveUpdateStrategy();
            _activeUpdateStrategy = null;

            //////////// SUBSCRIBE TO EVENTS ////////////

            Subscribe();

            //////////// FETCH CONTENT TO VALIDATE ST VERSION AND AKFILES ON TOY ////////////

            // need to call CMS/metadata again if the toy data is incomplete or corrupt after an update
            _cmsCheckRequired = _toyData.MainAppCorrupt || VersionUtils.IsSemverZero(_toyData.StVersion) || _toyData.ToyLanguage == _toyData.Unknown ||
                                _toyData.AnimationVersion == 0;

            // if the app audio update strategy worked, we need to verify the st version is correct so check cms again
            if (sender is ToyAudioUpdateStrategy)
            {
                _cmsCheckRequired = true;
            }

            // This state suppresses the ToyDisconnected event for the search that follows. It also
            // makes the fetch depend only on _cmsCheckRequired.
            _state = UpdateManagerState.ConnectingBetweenUpdates;
            
            LookForToy();
        }

        private void _activeUpdateStrategy_ProgressUpdated(object sender, FloatEventArgs e)
        {
            ProgressUpdated.Raise(this, e);
        }

        private void _activeUpdateStrategy_BluetoothStatusChanged(object sender, BooleanEventArgs e)
        {
            BluetoothStatusChanged.Raise(this, e);
        }

        /// <summary>
        /// Removing the handlers first keeps repeated calls from attaching the same handler twice.
        /// </summary>
        private void Subscribe()
        {
            Unsubscribe();

            _toyBoxAdapter.Connecting += _toyBoxAdapter_Connecting;
            _toyBoxAdapter.ToyReady += _toyBoxAdapter_ToyReady;

            _toyData.VersionsCollected += _toyData_VersionsCollected;

            _connectionEvent.OnBluetoothEnabled.AddListener(_connectionEvent_OnBluetoothEnabled);
            _connectionEvent.OnBluetoothDisabled.AddListener(_connectionEvent_OnBluetoothDisabled);
            _connectionEvent.OnToyDisconnected.AddListener(_connectionEvent_OnToyDisconnected);

            _fetchDownload.Completed += _fetchDownload_Completed;
            _fetchDownload.NetworkError += _fetchDownload_NetworkError;
        }

        /// <summary>
        /// The null checks let this run from OnDestroy even if StartUpdateProcess was never called.
        /// </summary>
        private void Unsubscribe()
        {
            if (_toyBoxAdapter != null)
            {
                _toyBoxAdapter.Connecting -= _toyBoxAdapter_Connecting;
                _toyBoxAdapter.ToyReady -= _toyBoxAdapter_ToyReady;
            }

            if (_toyData != null)
            {
                _toyData.VersionsCollected -= _toyData_VersionsCollected;
            }

            if (_connectionEvent != null)
            {
                _connectionEvent.OnBluetoothEnabled.RemoveListener(_connectionEvent_OnBluetoothEnabled);
                _connectionEvent.OnBluetoothDisabled.RemoveListener(_connectionEvent_OnBluetoothDisabled);
                _connectionEvent.OnToyDisconnected.RemoveListener(_connectionEvent_OnToyDisconnected);
            }
            
            if (_fetchDownload != null)
            {
                _fetchDownload.Completed -= _fetchDownload_Completed;
                _fetchDownload.NetworkError -= _fetchDownload_NetworkError;
            }
        }

        /// <summary>
        /// Called only after _activeUpdateStrategy is assigned, so it assumes a non-null strategy.
        /// </summary>
        private void SubscribeToActiveStrategy()
        {
            _activeUpdateStrategy.UpdateComplete += _activeUpdateStrategy_UpdateComplete;
            _activeUpdateStrategy.ProgressUpdated += _activeUpdateStrategy_ProgressUpdated;
            _activeUpdateStrategy.BluetoothStatusChanged += _activeUpdateStrategy_BluetoothStatusChanged;
            _activeUpdateStrategy.UpdateStateChanged += _activeUpdateStrategy_UpdateStateChanged;
        }

        private void UnsubscribeFromActiveUpdateStrategy()
        {
            if (_activeUpdateStrategy != null)
            {
                _activeUpdateStrategy.UpdateComplete -= _activeUpdateStrategy_UpdateComplete;
                _activeUpdateStrategy.ProgressUpdated -= _activeUpdateStrategy_ProgressUpdated;
                _activeUpdateStrategy.BluetoothStatusChanged -= _activeUpdateStrategy_BluetoothStatusChanged;
                _activeUpdateStrategy.UpdateStateChanged -= _activeUpdateStrategy_UpdateStateChanged;
            }
        }

        #endregion

        #region Unity Methods

        /// <summary>
        /// Detaches every handler so the shared adapters, components and strategy keep no reference
        /// to a destroyed manager.
        /// </summary>
        private void OnDestroy()
        {
            UnsubscribeFromActiveUpdateStrategy();
            Unsubscribe();
        }

        #endregion

        #region Custom Types

        /// <summary>
        /// Exposed through State; it also drives which events are raised and whether content is
        /// fetched.
        /// </summary>
        public enum UpdateManagerState
        {
            Connecting,
            CheckingForUpdates,
            Updating,
            ConnectingBetweenUpdates,
            Complete
        }

        #endregion
    }
}
