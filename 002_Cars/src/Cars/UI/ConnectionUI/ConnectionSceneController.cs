/*
 * Runs the connection scene: on Start it loads any downloaded localization sheet, then either
 * shows the first-time legal module or, if legal was accepted and a toy is already connected,
 * starts the update process at once. Later, the permission-granted report starts updating, or
 * after UpdatesComplete has fired it moves to the drive scene through the transition scene. During
 * the audio update it shows a Wi-Fi popup filled with the toy's network name and password, and it
 * resumes the strategy when that popup is dismissed. The public UnityEvents let scene objects
 * react to looking for a toy, checking for updates and leaving for the drive scene.
 */
#pragma warning disable 1591
using System;
using System.IO;
using Cars.Connection;
using Cars.ContentManagement;
using Cars.ModulePresentation.SceneModules;
using Cars.SceneManagement;
using Cars.ToyAdapter;
using Cars.ToyUpdate;
using Cars.ToyUpdate.Strategies;
using Cars.ToyData;
using Cars.Utils;
using Localization;
using ModulePresentationV2;
using Sytavan.LMQ;
using ValneRen;
using UnityEngine;
using UnityEngine.Events;
using I2.Loc;

namespace Cars.UI.ConnectionUI
{
    public class ConnectionSceneController : MonoBehaviour
    {
        /// <summary>
        /// The sheet is read from persistentDataPath/LMQ_App/LocalizationSheet.txt; if the folder
        /// or the file is missing, the current localization source is kept.
        /// </summary>
        private const string LOCALIZATION_SOURCE_DIR = "LMQ_App";
        private const string LOCALIZATION_SOURCE_FILENAME = "LocalizationSheet.txt";

        [SerializeField]
        private ToyDataVersionProviderBehaviourContainer _toyData;
        [SerializeField]
        private AbstractMonitorBehaviour _permissionGrantedMonitor;
        [SerializeField]
        private UpdateManager _updateManager;
        [SerializeField]
        private ToyAudioUpdateStrategy _audioUpdateStrategy;
        [SerializeField]
        private PopupGeneralSceneModuleFactoryBehaviour _genPopupModuleFactory;

        [SerializeField]
        private SceneManagerContainerBehaviour _sceneManager;
        [SerializeField]
        private ContentBundleDownloadBehaviour _bundleDownloader;

        [SerializeField, SceneSelector]
        private string _transitionSceneName;
        [SerializeField, SceneSelector]
        private string _mainDriveSceneName;

        [SerializeField]
        private string wifiPopupHeaderLocKey;
        [SerializeField]
        private string wifiPopupMessageLocKey;
        [SerializeField]
        private string wifiPopupButtonLocKey;

        /// <summary>
        /// PlayerPrefs key read once in Start; while it is false, Start shows the legal module and
        /// starts no update.
        /// </summary>
        [SytavanPref]
        [SerializeField]
        private string _legalAcceptedPref;
        [SerializeField]
        private AbstractModuleFactoryBehaviour _ftueModuleFactory;

        /// <summary>
        /// Activated the first time updates complete.
        /// </summary>
        [SerializeField]
        private GameObject _toyAnimationControllerObject;

        public UnityEvent LookingForToy;
        public UnityEvent CheckingForUpdates;
        public UnityEvent GoingToDriveScene;
        private ILMQToyAdapter _toyAdapter;
        private bool _updatesComplete;
        /// <summary>
        /// Ensures the CheckingForUpdates UnityEvent fires at most once, whether it comes from
        /// Start or from the update manager's event.
        /// </summary>
        private bool _toyConnected;

        private bool _legalAccepted;

        private void Start()
        {
            // Applies a downloaded sheet, if there is one, before any other setup.
            UpdateLocSheet();
            
            _toyAdapter = SingletonBehaviour<LMQToyAdapterBehaviour>.Instance;

            _permissionGrantedMonitor.Reported += PermissionGrantedMonitorReported;
            _updateManager.UpdatesComplete += _updateManager_UpdatesComplete;
            _updateManager.CheckingForUpdates += _updateManager_CheckingForUpdates;
            _audioUpdateStrategy.UpdateStateChanged += _audioUpdateStrategy_UpdateStateChanged;

            _legalAccepted = PlayerPrefsAdapter.GetBool(_legalAcceptedPref);

            _bundleDownloader.DownloadComplete += _bundleDownloader_DownloadComplete;

            if (!_legalAccepted)
            {
                _ftueModuleFactory.Show();
            }
            else
            {
                if (_toyAdapter.State == Sytavan.ToyState.Connected)
                {
                    // The flag is set before StartUpdateProcess, so if the update manager raises
                    // CheckingForUpdates during that call the UnityEvent is not invoked a second
                    // time.
                    CheckingForUpdates.Invoke();
                    _toyConnected = true;
                    _updateManager.StartUpdateProcess(); 
                }
            }           
        }

        private void _bundleDownloader_DownloadComplete(object sender, EventArgs e)
        {
            UpdateLocSheet();
        }

        /// <summary>
        /// The same report does two jobs: it starts updating before updates are complete and goes
        /// to the drive scene after.
        /// </summary>
        private void PermissionGrantedMonitorReported(object sender, EventArgs e)
        {
            if (_updatesComplete)
            {
                GoingToDriveScene.Invoke();
                _sceneManager.TransitionToScene(_transitionSceneName, _mainDriveSceneName);
            }
            else
            {
                LookingForToy.Invoke();
                _updateManager.StartUpdateProcess();
            }
        }

        private void _audioUpdateStrategy_UpdateStateChanged(object sender,
            UpdateStateEventArgs e)
        {
            // Of the audio update states, only WaitingForInterrupt needs the user to act.
            if (e.UpdateType == UpdateState.WaitingForInterrupt)
            {
                ShowWifiPopup();
            }
        }

        private void ShowWifiPopup()
        {
            var message = ScriptLocalization.Get(wifiPopupMessageLocKey);

            // Replaces the first "#####" with the network name and the next one with the password,
            // so the localized message must hold the marker twice, in that order.
            message = message.ReplaceFirstOccurance("#####", _toyData.NetworkName);
            message = message.ReplaceFirstOccurance("#####", _toyData.Password);

            // Subscribed for each popup and removed in the dismissal handler, so each popup
            // resumes the strategy once.
            _genPopupModuleFactory.SceneModuleDismissed += GenPopupModuleFactoryWifiPopupModuleDismissed;

            _genPopupModuleFactory.HeaderLocKey = wifiPopupHeaderLocKey;
            _genPopupModuleFactory.MessageLocKey = null;
            _genPopupModuleFactory.UnlocalizedMesage = message;
            _genPopupModuleFactory.ContinueLocKey = wifiPopupButtonLocKey;
            _genPopupModuleFactory.ContinueButtonActive = true;
            _genPopupModuleFactory.CancelButtonActive = false;
            _genPopupModuleFactory.CloseButtonActive = false;

            _genPopupModuleFactory.Load();
        }

        private void GenPopupModuleFactoryWifiPopupModuleDismissed(object sender, IntEventArgs e)
        {
            if (_genPopupModuleFactory != null)
            {
                _genPopupModuleFactory.SceneModuleDismissed -= GenPopupModuleFactoryWifiPopupModuleDismissed;
            }

            // Resumes the audio update strategy once the user has dismissed the popup.
            _audioUpdateStrategy.WaitForInterrupt();
        }

        private void _updateManager_UpdatesComplete(object sender, EventArgs e)
        {
            // The flag makes this run only once even if UpdatesComplete fires again, and it also
            // switches the permission report to the scene transition.
            if (!_updatesComplete)
            {
                _toyAnimationControllerObject.SetActive(true);

                _updatesComplete = true;
                // Repeats UpdateLocSheet's lookup so a sheet present at the end of the update
                // becomes the localization source.
                var persistentPath = Path.Combine(Application.persistentDataPath, LOCALIZATION_SOURCE_DIR);
                if (Directory.Exists(persistentPath))
                {
                    persistentPath = Path.Combine(persistentPath, LOCALIZATION_SOURCE_FILENAME);
                    if (File.Exists(persistentPath))
                    {
                        LocalizationSource.SetLocSource(persistentPath);
                    }
                }
            }
        }

        /// <summary>
        /// Called from Start and after each completed bundle download.
        /// </summary>
        private void UpdateLocSheet() {

            var persistentPath = Path.Combine(Application.persistentDataPath, LOCALIZATION_SOURCE_DIR);
            if (Directory.Exists(persistentPath))
            {
                persistentPath = Path.Combine(persistentPath, LOCALIZATION_SOURCE_FILENAME);
                if (File.Exists(persistentPath))
                {
                    LocalizationSource.SetLocSource(persistentPath);
                }
            }
        }

        private void _updateManager_CheckingForUpdates(object sender, EventArgs e)
        {
            if(!_toyConnected)
            {
                _toyConnected = true;
                CheckingForUpdates.Invoke();
            }
        }

        private void OnDestroy()
        {
            // The null checks cover referenced components that may already be destroyed during
            // scene teardown.
            if (_permissionGrantedMonitor != null)
            {
                _permissionGrantedMonitor.Reported -= PermissionGrantedMonitorReported;
            }

            if (_updateManager != null)
            {
                _updateManager.UpdatesComplete -= _updateManager_UpdatesComplete;
                _updateManager.CheckingForUpdates -= _updateManager_CheckingForUpdates;
            }
            if (_audioUpdateStrategy != null)
            {
                _audioUpdateStrategy.UpdateStateChanged -= _audioUpdateStrategy_UpdateStateChanged;
            }

            if(_bundleDownloader != null)
            {
                _bundleDownloader.DownloadComplete -= _bundleDownloader_DownloadComplete;
            }
        }
    }
}
