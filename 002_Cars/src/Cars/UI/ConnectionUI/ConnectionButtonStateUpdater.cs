/*
 * Drives the connection button UI from events raised by the update manager, the content
 * fetch-and-download pipeline, the bundle downloader and the fetch manager. Each handler picks a
 * button colour state and a localized description through the animator controller, while progress
 * handlers move the fill slider and the percentage text. Counts of failed and successful fetches
 * and downloads decide when a slow-internet text fades in or out, and each new fade stops the one
 * already running. Handlers are attached in Awake and removed in OnDestroy, and a button press is
 * forwarded as ConnectPressed until UpdatesComplete has fired, and as StartPressed after that.
 */
#pragma warning disable 1591
using System;
using System.Collections;
using Cars.Connection;
using Cars.ContentManagement;
using Cars.ContentManagement.Fetch;
using Cars.ToyAdapter;
using Cars.ToyUpdate;
using Cars.ToyUpdate.Strategies;
using Cars.ToyData;
using Cars.Utils;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

namespace Cars.UI.ConnectionUI
{
    public class ConnectionButtonStateUpdater : MonoBehaviour
    {
        /// <summary>
        /// Read in Start and again when updates complete to decide whether a toy is currently
        /// connected.
        /// </summary>
        [SerializeField]
        private ToyConnectionEvent _connectionEvent;

        [SerializeField]
        private ConnectionButtonAnimatorController _animatorController;
        [SerializeField]
        private UpdateManager _updateManager;
        [SerializeField]
        private ContentFetchAndDownload _fetchAndDownload;

        /// <summary>
        /// Shows progress from 0 to 1 for both the update manager and the download pipeline, and is
        /// set to 1 when a phase finishes.
        /// </summary>
        [SerializeField]
        private Slider _fillSlider;

        /// <summary>
        /// Localization keys passed to ScriptLocalization.Get to build the button description for
        /// each phase.
        /// </summary>
        [SerializeField]
        private string _lookingForToysLocKey;
        [SerializeField]
        private string _connectingLocKey;
        [SerializeField]
        private string _downloadingLocKey;
        [SerializeField]
        private string _criticalErrorFetchLocKey;
        [SerializeField]
        private string _criticalErrorDownloadLocKey;
        [SerializeField]
        private string _makingCriticalRepairsLocKey;
        [SerializeField]
        private string _updatingFirmwareLocKey;
        [SerializeField]
        private string _updatingAudioLocKey;
        [SerializeField]
        private string _settingUpForAudioUpdate;
        [SerializeField]
        private string _updatingAnimationsLocKey;
        [SerializeField]
        private string _checkingForUpdatesLocKey;
        [SerializeField]
        private string _bluetoothDisabledLocKey;
        [SerializeField]
        private string _disconnectedLocKey;
        [SerializeField]
        private string _networkErrorLocKey;

        [SerializeField]
        private ToyDataVersionProviderBehaviourContainer _toyData;
        [SerializeField]
        private ContentBundleDownloadBehaviour _downloadBehaviour;
        [SerializeField]
        private ContentBundleFetchManager _fetchManager;
        /// <summary>
        /// Only its alpha is changed, by FadeText, after repeated fetch or download failures and
        /// again when they recover.
        /// </summary>
        [SerializeField]
        private Text _slowInternetText;

        [SerializeField]
        private Text _percentageText;

        /// <summary>
        /// Its Reported event is treated as a press of the connection button.
        /// </summary>
        [SerializeField]
        private ModulePresentationV2.AbstractMonitorBehaviour _buttonReporter;


        /// <summary>
        /// Taken from the adapter singleton in Awake; its State decides which text is shown when
        /// update checking starts.
        /// </summary>
        private ILMQToyAdapter _toyAdapter;
        private IToyBoxAdapter _toyBoxAdapter;
        private bool _initialConnectionMade;

        /// <summary>
        /// Set when UpdatesComplete fires and never cleared in this class; from then on a press
        /// raises StartPressed instead of ConnectPressed.
        /// </summary>
        private bool _updatesComplete;

        public event EventHandler<EventArgs> ConnectPressed;
        public event EventHandler<EventArgs> StartPressed;

        /// <summary>
        /// Subscribe dereferences every serialized event source without null checks, so each one
        /// must be assigned in the inspector.
        /// </summary>
        private void Awake()
        {
            _toyAdapter = SingletonBehaviour<LMQToyAdapterBehaviour>.Instance;
            Subscribe();
        }

        private void Start()
        {
            // Initial look: yellow if a toy is already connected, otherwise the press state that
            // waits for the user.
            if(_connectionEvent.ToyConnected)
            {
                _animatorController.GoToState(ConnectionButtonState.Yellow);
            }
            else
            {
                _animatorController.GoToState(ConnectionButtonState.Press);
            }
        }
        
        /// <summary>
        /// Handlers added here are removed in Unsubscribe when this object is destroyed, so a new
        /// event needs an entry in both places.
        /// </summary>
        private void Subscribe()
        {
            _updateManager.LookingForToys += _updateManager_LookingForToys;
            _updateManager.ToyDisconnected += _updateManager_ConnectionLost;
            _updateManager.ConnectingToToy += _updateManager_ConnectingToToy;
            _updateManager.CheckingForUpdates += _updateManager_CheckingForUpdates;
            _updateManager.UpdatesComplete += _updateManager_UpdatesComplete;
            _updateManager.ProgressUpdated += _updateManager_ProgressUpdated;
            _updateManager.BluetoothStatusChanged += _updateManager_BluetoothStatusChanged;
            _updateManager.CriticalUpdatesRequired += _updateManager_CriticalUpdatesRequired;
            _updateManager.ActiveUpdateStateChanged += _updateManager_ActiveUpdateStateChanged;
            
            _fetchAndDownload.FetchStarted += _fetchAndDownload_FetchStarted;
            _fetchAndDownload.DownloadStarted += _fetchAndDownload_DownloadStarted;
            _fetchAndDownload.DownloadProgressUpdated += _fetchAndDownload_DownloadProgressUpdated;
            _fetchAndDownload.Completed += _fetchAndDownload_Completed;

            _downloadBehaviour.DownloadFailed += _downloadBehaviour_DownloadFailed;
            _downloadBehaviour.DownloadComplete += _downloadBehaviour_DownloadComplete;
            _downloadBehaviour.AssetDownloaded += _downloadBehaviour_AssetDownloaded;

            _fetchManager.ContentBundleFetchFailed += _fetchManager_ContentBundleFetchFailed;
            _fetchManager.ContentFetchComplete += _fetchManager_ContentFetchComplete;
            _buttonReporter.Reported += _buttonReporter_Reported;
        }

        /// <summary>
        /// Each source is null-checked because during scene teardown a referenced object may
        /// already be destroyed, and Unity's overloaded null comparison then reports it as null.
        /// </summary>
        private void Unsubscribe()
        {
            if(_updateManager != null)
            {
                _updateManager.LookingForToys -= _updateManager_LookingForToys;
                _updateManager.ToyDisconnected -= _updateManager_ConnectionLost;
                _updateManager.ConnectingToToy -= _updateManager_ConnectingToToy;
                _updateManager.CheckingForUpdates -= _updateManager_CheckingForUpdates;
                _updateManager.UpdatesComplete -= _updateManager_UpdatesComplete;
                _updateManager.ProgressUpdated -= _updateManager_ProgressUpdated;
                _updateManager.BluetoothStatusChanged -= _updateManager_BluetoothStatusChanged;
                _updateManager.CriticalUpdatesRequired -= _updateManager_CriticalUpdatesRequired;
                _updateManager.ActiveUpdateStateChanged -= _updateManager_ActiveUpdateStateChanged;
            }

            if(_fetchAndDownload != null)
            {
                _fetchAndDownload.FetchStarted -= _fetchAndDownload_FetchStarted;
                _fetchAndDownload.DownloadStarted -= _fetchAndDownload_DownloadStarted;
                _fetchAndDownload.DownloadProgressUpdated -= _fetchAndDownload_DownloadProgressUpdated;
            }

            if(_downloadBehaviour != null)
            {
                _downloadBehaviour.DownloadFailed -= _downloadBehaviour_DownloadFailed;
                _downloadBehaviour.DownloadComplete -= _downloadBehaviour_DownloadComplete;
                _downloadBehaviour.AssetDownloaded -= _downloadBehaviour_AssetDownloaded;
            }

            if(_fetchManager != null)
            {
                _fetchManager.ContentBundleFetchFailed -= _fetchManager_ContentBundleFetchFailed;
                _fetchManager.ContentFetchComplete -= _fetchManager_ContentFetchComplete;
            }
            if(_buttonReporter != null)
            {
                _buttonReporter.Reported -= _buttonReporter_Reported;
            }
        }

        /// <summary>
        /// A press means connect until updates have finished and start afterwards; the animator is
        /// reset only after StartPressed has been raised.
        /// </summary>
        private void _buttonReporter_Reported(object sender, EventArgs e)
        {
            if (!_updatesComplete)
            {
                ConnectPressed.Raise(this, EventArgs.Empty);
            }
            else
            {
                StartPressed.Raise(this, EventArgs.Empty);
                _animatorController.Reset();
            }
        }

        /// <summary>
        /// Maps the current update step to a yellow button with a matching description; update
        /// states not listed here leave the button unchanged.
        /// </summary>
        private void _updateManager_ActiveUpdateStateChanged(object sender,
            UpdateStateEventArgs e)
        {
            switch (e.UpdateType)
            {
                case UpdateState.MainAppCorrupt:
                    SetButtonToState(ConnectionButtonState.Yellow);
                    SetButtonDescription(_makingCriticalRepairsLocKey);
                    break;
                // Both of these setup steps show the same description text.
                case UpdateState.AudioNoric:
                    SetButtonToState(ConnectionButtonState.Yellow);
                    SetButtonDescription(_settingUpForAudioUpdate);
                    break;
                case UpdateState.ProcessAudioFiles:
                    SetButtonToState(ConnectionButtonState.Yellow);
                    SetButtonDescription(_settingUpForAudioUpdate);
                    break;
                case UpdateState.AudioImage:
                    SetButtonToState(ConnectionButtonState.Yellow);
                    SetButtonDescription(_updatingAudioLocKey);
                    break;
                // The two firmware steps share one localized string and are told apart by an
                // appended A or B suffix.
                case UpdateState.Nordic:
                    SetButtonToState(ConnectionButtonState.Yellow);
                    _animatorController.SetDescription(ScriptLocalization.Get(_updatingFirmwareLocKey) + " A");
                    break;
                case UpdateState.ST:
                    SetButtonToState(ConnectionButtonState.Yellow);
                    _animatorController.SetDescription(ScriptLocalization.Get(_updatingFirmwareLocKey) + " B");
                    break;
                case UpdateState.Animation:
                    SetButtonToState(ConnectionButtonState.Yellow);
                    SetButtonDescription(_updatingAnimationsLocKey);
                    break;
            }
        }

        private void SetButtonToState(ConnectionButtonState state)
        {
            _animatorController.GoToState(state);
        }

        private void SetButtonDescription(string locKey)
        {
            _animatorController.SetDescription(ScriptLocalization.Get(locKey));
        }

        private void _updateManager_CheckingForUpdates(object sender, EventArgs e)
        {
            // Clears any percentage left over from an earlier progress update.
            _percentageText.text = string.Empty;

            SetButtonToState(ConnectionButtonState.Yellow);
            // A corrupt main app reported by the adapter switches the text to the critical-repair
            // fetch message.
            if (_toyAdapter.State == Sytavan.ToyState.MainAppCorrupt)
            {
                SetButtonDescription(_criticalErrorFetchLocKey);
            }
            else
            {
                SetButtonDescription(_checkingForUpdatesLocKey);
            }
        }

        /// <summary>
        /// Counters that decide when the slow-internet text fades in or out; the fetch pair is
        /// reset when a fetch completes and the download pair when a download completes or
        /// recovers.
        /// </summary>
        uint _failedFetchCount;
        uint _fetchSuccessCount;
        uint _failedDownloadCount;
        uint _downloadSuccessCount;

        /// <summary>
        /// A completed fetch clears the fetch counters and fades the text out, after stopping any
        /// fade still running so two fades never change the alpha at once.
        /// </summary>
        private void _fetchManager_ContentFetchComplete(object sender, ContentBundleListEventArgs e)
        {
            _failedFetchCount = 0;
            _fetchSuccessCount = 0;

            StopAllCoroutines();
            StartCoroutine(FadeText(0));
        }

        private void _fetchManager_ContentBundleFetchFailed(object sender, EventArgs e)
        {
            _failedFetchCount++;
            _fetchSuccessCount = 0;

            // The text fades in on exactly the third failure in a row; later failures keep
            // counting but do not restart the fade.
            if(_failedFetchCount == 3)
            {
                StopAllCoroutines();
                StartCoroutine(FadeText(1));
            }
        }

        /// <summary>
        /// The bar is shown full when the whole fetch-and-download sequence finishes.
        /// </summary>
        private void _fetchAndDownload_Completed(object sender, EventArgs e)
        {
            _fillSlider.value = 1;
        }

        private void _fetchAndDownload_FetchStarted(object sender, EventArgs e)
        {
            SetButtonToState(ConnectionButtonState.Yellow);
            // A corrupt main app, or a StVersion for which IsSemverZero is true, counts as
            // critical and shows the critical fetch text instead of the normal check text.
            if (_toyData.MainAppCorrupt || _toyData.StVersion.IsSemverZero())
            {
                SetButtonDescription(_criticalErrorFetchLocKey);
            }
            else
            {
                SetButtonDescription(_checkingForUpdatesLocKey);
            }
        }

        private void _fetchAndDownload_DownloadStarted(object sender, EventArgs e)
        {
            // The button changes only while the update manager is connecting or checking for
            // updates; a download that starts in any other state leaves the current state and text
            // alone.
            if (_updateManager.State == UpdateManager.UpdateManagerState.Connecting ||
                _updateManager.State == UpdateManager.UpdateManagerState.CheckingForUpdates)
            {
                _animatorController.GoToState(ConnectionButtonState.Yellow);
                if (_toyData.MainAppCorrupt || _toyData.StVersion.IsSemverZero())
                {
                    SetButtonDescription(_criticalErrorDownloadLocKey);
                }
                else
                {
                    SetButtonDescription(_downloadingLocKey);
                }
            }
        }

        private void _fetchAndDownload_DownloadProgressUpdated(object sender, FloatEventArgs e)
        {
            _fillSlider.value = e.Value;

            // Truncates rather than rounds, so 0.456 shows 45%; values below 0.01 give 0 and leave
            // the previous text in place.
            int percentage = (int)(e.Value * 100);
            if (percentage > 0)
            {
                _percentageText.text = percentage.ToString() + "%";
            }
        }

        private void _updateManager_ConnectionLost(object sender, EventArgs e)
        {
            SetButtonToState(ConnectionButtonState.Red);
            SetButtonDescription(_disconnectedLocKey);
        }

        private void _updateManager_CriticalUpdatesRequired(object sender, EventArgs e)
        {
            // Red state with the network error text.
            SetButtonToState(ConnectionButtonState.Red);
            SetButtonDescription(_networkErrorLocKey);
        }

        private void _updateManager_BluetoothStatusChanged(object sender, BooleanEventArgs e)
        {
            // Turning Bluetooth off shows red with a message; turning it back on only restores
            // yellow and keeps whatever description was set last.
            if (!e.Value)
            {
                SetButtonToState(ConnectionButtonState.Red);
                SetButtonDescription(_bluetoothDisabledLocKey);
                return;
            }

            SetButtonToState(ConnectionButtonState.Yellow);
        }

        private void _updateManager_LookingForToys(object sender, EventArgs e)
        {
            SetButtonToState(ConnectionButtonState.Yellow);
            SetButtonDescription(_lookingForToysLocKey);
        }

        private void _updateManager_ConnectingToToy(object sender, EventArgs e)
        {
            SetButtonToState(ConnectionButtonState.Yellow);
            SetButtonDescription(_connectingLocKey);
        }

        private void _updateManager_ProgressUpdated(object sender, FloatEventArgs e)
        {
            // Zero or negative progress is shown as a full bar with no percentage; positive values
            // follow the same truncating percentage rule as download progress.
            if (e.Value <= 0)
            {
                _fillSlider.value = 1;
                _percentageText.text = string.Empty;
            }
            else
            {
                _fillSlider.value = e.Value;

                int percentage = (int)(e.Value * 100);
                if (percentage > 0)
                {
                    _percentageText.text = percentage.ToString() + "%";
                }
            }
        }

        private void _updateManager_UpdatesComplete(object sender, EventArgs e)
        {
            // After this the press handler raises StartPressed, but the blue ready state only
            // appears if the toy is still connected.
            _fillSlider.value = 1;

            _updatesComplete = true;
            _percentageText.text = string.Empty;

            if (_connectionEvent.ToyConnected)
            {
                SetButtonToState(ConnectionButtonState.Blue);
                _animatorController.TurnOffDescription();
            }
        }

        private void OnDestroy()
        {
            Unsubscribe();
        }

        private void _downloadBehaviour_DownloadFailed(object sender, EventArgs e)
        {
            _failedDownloadCount++;
            _downloadSuccessCount = 0;

            // Downloads need five failures in a row before the text fades in.
            if (_failedDownloadCount == 5)
            {
                StopAllCoroutines();
                StartCoroutine(FadeText(1));
            }
        }

        private void _downloadBehaviour_AssetDownloaded(object sender, AssetEventArgs e)
        {
            // Fades the text out only once five assets have succeeded after at least five
            // failures, for example five failures and then five assets, which clears both
            // counters; any failure in between sets the success count back to zero.
            _downloadSuccessCount++;

            if(_downloadSuccessCount == 5 && _failedDownloadCount >= 5)
            {
                _failedDownloadCount = 0;
                _downloadSuccessCount = 0;

                StopAllCoroutines();
                StartCoroutine(FadeText(0));
            }
        }

        private void _downloadBehaviour_DownloadComplete(object sender, EventArgs e)
        {
            // A finished download clears both counters and hides the slow-internet text and the
            // percentage.
            _failedDownloadCount = 0;
            _downloadSuccessCount = 0;
            
            StopAllCoroutines();
            StartCoroutine(FadeText(0));

            _percentageText.text = string.Empty;
        }

        /// <summary>
        /// Moves the text alpha toward the target by 0.2 each frame, then sets it exactly to absorb
        /// float rounding; from 0 to 1 it passes 0.2, 0.4, 0.6 and about 0.8 before landing on 1,
        /// and if the alpha already equals the target the loop is skipped.
        /// </summary>
        private IEnumerator FadeText(float alpha)
        {
            Color newColor = _slowInternetText.color;

            // Steps downward when the target is at or below the current alpha, upward otherwise.
            float step = alpha <= _slowInternetText.color.a ? -0.2f : 0.2f;

            while (Mathf.Abs(newColor.a - alpha) > Mathf.Abs(step))
            {
                newColor.a += step;
                _slowInternetText.color = newColor;

                yield return null;
            }

            newColor.a = alpha;
            _slowInternetText.color = newColor;
        }
    }
}
