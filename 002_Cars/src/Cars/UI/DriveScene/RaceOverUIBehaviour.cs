/*
 * Shows the player's result when the race-over screen starts. The player's place is found by
 * comparing track positions with every other racer. A first place shows the trophy and a win
 * message for the track, and records the win in player prefs under the track's achievement key.
 * Any other place only shows the position text.
 */
using Cars.Racing;
using Racer = Cars.Racing.Racer;
using Cars.UI.DriveScene;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Cars.UI.DriveScene {
    public class RaceOverUIBehaviour : MonoBehaviour {

        [SerializeField]
        private DriveSceneDataContainerBehaviour _driveSceneData;
        [SerializeField]
        private Image _trophyImage;
        [SerializeField]
        private Text _statementText;
        [SerializeField]
        private Text _firstPositionText;
        [SerializeField]
        private Text _positionText;
        [SerializeField]
        private string _firstLocKey;
        [SerializeField]
        private string _secondLocKey;
        [SerializeField]
        private string _thirdLocKey;
        [SerializeField]
        private string _fireballLoc;
        [SerializeField]
        private string _floridaLoc;
        [SerializeField]
        private string _thomasvilleLoc;
        [SerializeField]
        private string _thunderLoc;

        // Use this for initialization
        void Start() {
            // Starts from the racer count, which includes the player, and lowers it by one for
            // each opponent the player is level with or ahead of. With 4 racers and the player
            // ahead of 2 of the 3 opponents, the result is 4 - 2 = 2, so second place. A tie
            // counts in the player's favour.
            int playerPosition = _driveSceneData.RaceManager.Racers.Count;
            Racer.PlayerRacer player = _driveSceneData.RaceManager.Player;
            for(int i = 0; i < _driveSceneData.RaceManager.Racers.Count; i++) {
                Racer.AbstractRacer racer = _driveSceneData.RaceManager.Racers[i];
                if(racer is Racer.PlayerRacer) {
                    continue;
                }

                if(player.TrackPosition >= racer.TrackPosition) {
                    playerPosition--;
                }
            }

            if(playerPosition == 1) {
                _trophyImage.gameObject.SetActive(true);
                _trophyImage.overrideSprite = _driveSceneData.TrackData.TrophyImage;
                _firstPositionText.gameObject.SetActive(true);
                _firstPositionText.text = ScriptLocalization.Get(GetPositionLocKey(playerPosition));
                // Stores 1 under the achievement key of the race manager's track; the trophy
                // sprite comes from the data container's track.
                ValneRen.PlayerPrefsAdapter.SetFloat(_driveSceneData.RaceManager.TrackData.AchievementKey, 1);
                string statementLocKey = string.Empty;
                // Matches the track name key against four fixed names; any other track leaves the
                // statement key empty.
                if(_driveSceneData.TrackData.TrackName == "nav_fireball") {
                    statementLocKey = _fireballLoc;
                } else if(_driveSceneData.TrackData.TrackName == "nav_florida") {
                    statementLocKey = _floridaLoc;
                } else if(_driveSceneData.TrackData.TrackName == "nav_thomasville") {
                    statementLocKey = _thomasvilleLoc;
                } else if(_driveSceneData.TrackData.TrackName == "nav_thunderhollow") {
                    statementLocKey = _thunderLoc;
                }
                _statementText.gameObject.SetActive(true);
                _statementText.text = ScriptLocalization.Get(statementLocKey);
            } else {
                _positionText.gameObject.SetActive(true);
                _positionText.text = ScriptLocalization.Get(GetPositionLocKey(playerPosition));
            }
        }

        /// <summary>
        /// Only places 1 to 3 have keys; any lower place gets an empty key.
        /// </summary>
        private string GetPositionLocKey(int position) {
            switch(position) {
                case 1:
                    return _firstLocKey;
                case 2:
                    return _secondLocKey;
                case 3:
                    return _thirdLocKey;
                default:
                    return string.Empty;
            }
        }

        private void ClearDriveSceneData() {
            _driveSceneData.TrackData = null;
            _driveSceneData.RaceManager = null;
        }
    }
}
