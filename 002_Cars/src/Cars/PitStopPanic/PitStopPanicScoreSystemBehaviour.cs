/*
 * Keeps the running score and the wrench award. Points come from repair combos reported by the
 * icon matcher and from each lane's successful repair, with a bonus for time left over. Every
 * change rewrites the score text and recounts how many award thresholds have been passed. On
 * GameStarted the score and wrenches clear. On GameFinished the earned wrenches are shown as
 * images and localised text, and the score is cleared again.
 */
using ModulePresentationV2;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Cars.PitStopPanic
{
    public class PitStopPanicScoreSystemBehaviour : MonoBehaviour
    {
        [SerializeField]
        private CarLanesManagerBehaviour _carLanes;

        [SerializeField]
        private PitStopPanicGameManagerBehaviour _gameManager;

        [SerializeField]
        private RepairIconMatchBehaviour _iconMatcher;

        [SerializeField]
        private Text _scoreTextField;

        private int _currentScore = 0;

        /// <summary>
        /// Indexed by combo count minus one, so it needs an entry for every combo size the matcher
        /// can report.
        /// </summary>
        [SerializeField]
        private List<int> _repairPointValues;

        /// <summary>
        /// Score thresholds. Each one the score strictly exceeds counts as one wrench.
        /// </summary>
        [SerializeField]
        private List<int> _wrenchAwardLevels;

        [SerializeField]
        private int _laneSucceededPointValue;

        [SerializeField]
        private int _laneSucceededPointValuePerPercent;

        [SerializeField]
        private float _laneSucceededPercentThreshold;

        [SerializeField]
        private Text _wrenchesEarnedTextField;

        [SerializeField]
        private Text _wrenchesAvailableTextField;

        [SerializeField]
        private List<GameObject> _wrenchImageGameObjects;

        private int _wrenchesEarned;
        public int WrenchesEarned
        {
            get
            {
                return _wrenchesEarned;
            }
        }

        public List<int> WrenchAwardLevels
        {
            get
            {
                return _wrenchAwardLevels;
            }
        }

        public int Score
        {
            get
            {
                return _currentScore;
            }
        }

        private void Awake()
        {
            _gameManager.GameFinished += GameManager_GameFinished;
            _gameManager.GameStarted += GameManager_GameStarted;
            _iconMatcher.ComboApplied += IconMatcher_ComboApplied;
            foreach (var lane in _carLanes.CarLanes)
            {
                lane.RepairsSucceeded += Lane_RepairsSucceeded;
                lane.CarRepairRemoved += Lane_CarRepairRemoved;
            }
            ResetScore();
        }

        private void ResetScore()
        {
            _currentScore = 0;
            SetScore();
        } 

        /// <summary>
        /// Example: thresholds 100, 250 and 500 with a score of 260 give two wrenches. Taking the
        /// max means the count never drops, even when ResetScore sets the score to zero. Recounting
        /// stops once three wrenches are earned.
        /// </summary>
        private void SetScore()
        {
            _scoreTextField.text = _currentScore.ToString();
            if (_wrenchesEarned < 3)
            {
                var levelsReached = 0;
                for (int i = 0; i < _wrenchAwardLevels.Count; i++)
                {
                    if (_wrenchAwardLevels[i] < _currentScore)
                    {
                        levelsReached++;

                    }
                }
                _wrenchesEarned = Mathf.Max(_wrenchesEarned, levelsReached);
            }
        }

        /// <summary>
        /// TimerRemaining is scaled by 100 into percent. Example: threshold 0.5, remaining 0.75 and
        /// 2 points per percent gives 25 percent above the threshold, so 50 bonus points on top of
        /// the base value. At or below the threshold only the base is awarded.
        /// </summary>
        private void Lane_RepairsSucceeded(object sender, RepairsSucceededEventArgs e)
        {
            var score = _laneSucceededPointValue;
            if ( e.TimerRemaining - _laneSucceededPercentThreshold > 0.0f )
             {
                // The cast truncates the percent, so part of a percent earns nothing.
                score += (int)((e.TimerRemaining - _laneSucceededPercentThreshold) * 100f) * _laneSucceededPointValuePerPercent;
            }

            _currentScore += score;
            SetScore();
        }

        /// <summary>
        /// Removing a repair changes no points and only refreshes the display.
        /// </summary>
        private void Lane_CarRepairRemoved(object sender, EventArgs e)
        {
            SetScore();
        }

        private void IconMatcher_ComboApplied(object sender, ComboAppliedEventArgs e)
        {
            _currentScore += _repairPointValues[e.ComboCount - 1];
            SetScore();
        }

        private void GameManager_GameStarted(object sender, EventArgs e)
        {
            _wrenchesEarned = 0;
            ResetScore();
        }

        /// <summary>
        /// Without the earned text field, only the score is reset. Otherwise one wrench image is
        /// lit per earned wrench. After this runs, Score reads zero, while WrenchesEarned keeps its
        /// value until the next GameStarted.
        /// </summary>
        private void GameManager_GameFinished(object sender, EventArgs e)
        {

            if(_wrenchesEarnedTextField == null)
            {
                ResetScore();
                return;
            }
            for (int i = 0; i < _wrenchImageGameObjects.Count; i++)
            {
                if (i < _wrenchesEarned)
                {
                    _wrenchImageGameObjects[i].SetActive(true);
                }
                else
                {
                    _wrenchImageGameObjects[i].SetActive(false);
                }
            }
            _wrenchesEarnedTextField.text = _wrenchesEarned.ToString();
            var str = I2.Loc.ScriptLocalization.Get("psp_congratulations");
            // The localised text must contain " # " with spaces on both sides for the count to be
            // inserted.
            str = str.Replace(" # ", string.Format(" {0} ", _wrenchesEarned));
            _wrenchesAvailableTextField.text = str;
            ResetScore();
        }

        private void OnDestroy()
        {
            if (_carLanes != null)
            {
                foreach (var lane in _carLanes.CarLanes)
                {
                    lane.RepairsSucceeded -= Lane_RepairsSucceeded;
                    lane.CarRepairRemoved -= Lane_CarRepairRemoved;
                }
            }
            if (_gameManager != null)
            {
                _gameManager.GameFinished -= GameManager_GameFinished;
                _gameManager.GameStarted -= GameManager_GameStarted;
            }

            if (_iconMatcher != null)
            {
                _iconMatcher.ComboApplied -= IconMatcher_ComboApplied;
            }
        }

    }
}
