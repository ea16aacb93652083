/*
 * Controls the race-info panel that shows one track's title, bonus, shape, picture, opponents and
 * maneuvers. SetTrackInfo fills the panel from track data. TurnOn plays the open animation,
 * switches off the racing nav tab and starts listening to the nav tab buttons, so that pressing
 * any of them closes the panel. TurnOff clears the animator bool and stops listening to the tabs.
 * The cancel button closes the panel and turns the racing tab back on. A turning-on flag stops
 * repeated TurnOn calls until either animator state-exit reporter fires.
 */
using Cars.Racing;
using I2.Loc;
using ModulePresentationV2;
using UnityEngine;
using UnityEngine.UI;

namespace Cars.UI.DriveScene {
    public class RaceInfoUIBehaviour : MonoBehaviour {
        [SerializeField]
        private Animator _animator;
        [SerializeField]
        private AnimatorUtilities.ReportOnAnimatorStateExitedBehaviour _turnOnExitReporter;
        [SerializeField]
        private AnimatorUtilities.ReportOnAnimatorStateExitedBehaviour _turnOffExitReporter;
        [SerializeField]
        private string _animatorOnBool = "on";
        [SerializeField]
        private TabStateBehaviour _racingNavState;
        [SerializeField]
        private Text _raceTitleText;
        [SerializeField]
        private Text _trackTypeText;
        [SerializeField]
        private Text _bonusText;
        [SerializeField]
        private Image _trackImage;
        [SerializeField]
        private Image[] _opponentImages;
        [SerializeField]
        private Image[] _maneuverImages;
        [SerializeField]
        private AbstractMonitorBehaviour _raceButtonReporter;
        [SerializeField]
        private AbstractMonitorBehaviour _cancelButtonReporter;
        [SerializeField]
        private AbstractMonitorBehaviour[] _navTabReporters;

        /// <summary>
        /// The track most recently passed to SetTrackInfo; it is null until then.
        /// </summary>
        private TrackDataScriptableObject _displayedTrackData;
        public TrackDataScriptableObject DisplayedTrackData {
            get {
                return _displayedTrackData;
            }
        }

        public Animator Animator {
            get {
                return _animator;
            }
        }

        public string AnimatorOnBool {
            get {
                return _animatorOnBool;
            }
        }

        /// <summary>
        /// Set by TurnOn and cleared when the on or off animation state exits.
        /// </summary>
        private bool _turningOn;

        // Use this for initialization
        void Start() {
            _cancelButtonReporter.Reported += _cancelButtonReporter_Reported;
            _turnOnExitReporter.Reported += _turnOnExitReporter_Reported;
            _turnOffExitReporter.Reported += _turnOffExitReporter_Reported;
        }

        /// <summary>
        /// Added in TurnOn and removed in TurnOff, so tab clicks only close the panel while it is
        /// open.
        /// </summary>
        private void RegisterTabReporters() {
            for(int i = 0; i < _navTabReporters.Length; i++) {
                _navTabReporters[i].Reported += Handle_Reported;
            }
        }

        private void _turnOnExitReporter_Reported(object sender, System.EventArgs e) {
            _turningOn = false;
        }

        private void _turnOffExitReporter_Reported(object sender, System.EventArgs e) {
            _turningOn = false;
        }

        private void UnregisterTabReporters() {
            for(int i = 0; i < _navTabReporters.Length; i++) {
                if(_navTabReporters[i] != null) {
                    _navTabReporters[i].Reported -= Handle_Reported;
                }
            }
        }

        private void Handle_Reported(object sender, System.EventArgs e) {
            TurnOff();
        }

        /// <summary>
        /// Track name, bonus and shape are localization keys that are resolved through I2
        /// Localization before they are shown.
        /// </summary>
        public void SetTrackInfo(TrackDataScriptableObject trackData) {
            _displayedTrackData = trackData;
            _raceTitleText.text = ScriptLocalization.Get(trackData.TrackName);
            _bonusText.text = ScriptLocalization.Get(trackData.BonusDescriptionLocKey);
            _trackImage.sprite = trackData.TrackImage;
            _trackTypeText.text = ScriptLocalization.Get(trackData.TrackShapeLocKey);
            SetOpponentImages(trackData);
            SetManeuverImages(trackData);
        }

        /// <summary>
        /// Shows one image slot per opponent and hides the rest. With 5 slots and 3 opponents,
        /// slots 0 to 2 get opponent sprites and slots 3 and 4 are hidden. Opponents beyond the
        /// number of slots are not shown.
        /// </summary>
        private void SetOpponentImages(TrackDataScriptableObject trackData) {
            int imageCount = trackData.OpponentData.Length;
            for(int i = 0; i < _opponentImages.Length; i++) {
                //enable or disable the game object based on the number of opponents in the track data
                if(i < imageCount) {
                    _opponentImages[i].gameObject.SetActive(true);
                    _opponentImages[i].sprite = trackData.OpponentData[i].Image;
                } else {
                    _opponentImages[i].gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Same slot rule as the opponents: slots past the maneuver count are hidden, and maneuvers
        /// past the slot count are not shown.
        /// </summary>
        private void SetManeuverImages(TrackDataScriptableObject trackData) {
            int imageCount = trackData.ManeuverData.Length;
            for(int i = 0; i < _maneuverImages.Length; i++) {
                //enable or disable the game object based on the number of maneuvers in the track data
                if(i < imageCount) {
                    _maneuverImages[i].gameObject.SetActive(true);
                    _maneuverImages[i].sprite = trackData.ManeuverData[i].Image;
                } else {
                    _maneuverImages[i].gameObject.SetActive(false);
                }
            }
        }

        public void TurnOn() {
            if(_turningOn) { return; }
            _turningOn = true;
            _animator.SetBool(_animatorOnBool, true);
            // Turning off the racing tab while the panel is open keeps only one racing view
            // visible at a time.
            _racingNavState.TurnOff();
            RegisterTabReporters();
        }
        public void TurnOff() {
            // Only clears the bool when it is set, so closing a panel that is already closed
            // causes no animator change.
            if(_animator.GetBool(_animatorOnBool)) {
                _animator.SetBool(_animatorOnBool, false);
            }
            UnregisterTabReporters();
        }

        private void _cancelButtonReporter_Reported(object sender, System.EventArgs e) {
            TurnOff();
            // Cancel returns to the racing tab, unlike a tab click, which only closes the panel.
            _racingNavState.TurnOn();
        }

        private void OnDestroy() {
            if(_turnOnExitReporter != null) {
                _turnOnExitReporter.Reported -= _turnOnExitReporter_Reported;
            }
            if(_turnOffExitReporter != null) {
                _turnOffExitReporter.Reported -= _turnOffExitReporter_Reported;
            }
            if(_cancelButtonReporter != null) {
                _cancelButtonReporter.Reported -= _cancelButtonReporter_Reported;
            }
            // Removing the tab handlers again here is harmless when they are not attached.
            UnregisterTabReporters();
        }
    }
}
