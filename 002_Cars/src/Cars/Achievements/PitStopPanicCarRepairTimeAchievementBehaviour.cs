/*
 * Times how long each car lane takes from initialization to completed repairs, and marks
 * repair-time achievements whose target that duration beats. Start drops requirements already at 1
 * or more, sizes a start-time array parallel to the lanes array, and subscribes to pause and lane
 * events. LaneInitialized stamps the lane's slot, and unpausing shifts running slots forward by
 * the paused span. LaneRepairsComplete computes the elapsed time and passes it to
 * UpdateAchievements. When no requirements remain, all handlers are detached and the component
 * disables itself.
 */
using Cars.PitStopPanic;
using Cars.Utils;
using ValneRen;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cars.Achievements
{
    public class PitStopPanicCarRepairTimeAchievementBehaviour : AbstractAchievementReporter
    {
        [SerializeField]
        private PitStopPanicGameManagerBehaviour _gameManager;
        [SerializeField]
        private CarLaneBehaviour[] _carLanes;
        [SerializeField]
        private List<CarRepairTimeRequirement> _timeRequirements;

        /// <summary>
        /// Time.time when the last pause began. It is read by the unpause handler.
        /// </summary>
        private float _pauseStartTime;
        /// <summary>
        /// One entry per lane, at the same index as in _carLanes. A value of 0 marks a lane that is
        /// not currently being timed.
        /// </summary>
        private float[] _carLaneStartTimes;

        public override event EventHandler<StringEventArgs> AchievementEarned;

        void Start()
        {
            //purge requirements and see if we even need to run this script
            PurgeRequirements();
            if (_timeRequirements.Count == 0)
            {
                enabled = false;
                return;
            }

            // Created before any handler is attached, because both the pause handlers and the lane
            // handlers index into it.
            _carLaneStartTimes = new float[_carLanes.Length];

            RegisterGameManager();
            RegisterCarLanes();
        }

        #region registration

        private void RegisterGameManager()
        {
            _gameManager.Paused += _gameManager_Paused;
            _gameManager.UnPaused += _gameManager_UnPaused;
        }

        private void UnregisterGameManager()
        {
            if (_gameManager != null)
            {
                _gameManager.Paused -= _gameManager_Paused;
                _gameManager.UnPaused -= _gameManager_UnPaused;
            }
        }

        private void RegisterCarLanes()
        {
            for (int i = 0; i < _carLanes.Length; i++)
            {
                _carLanes[i].LaneRepairsComplete += Handle_LaneRepairsComplete;
                _carLanes[i].LaneInitialized += Handle_LaneInitialized;
            }
        }

        private void UnregisterCarLanes()
        {
            for (int i = 0; i < _carLanes.Length; i++)
            {
                if (_carLanes[i] != null)
                {
                    _carLanes[i].LaneRepairsComplete -= Handle_LaneRepairsComplete;
                    _carLanes[i].LaneInitialized -= Handle_LaneInitialized;
                }
            }
        }

        #endregion

        #region handlers
        private void _gameManager_Paused(object sender, EventArgs e)
        {
            _pauseStartTime = Time.time;
        }

        private void _gameManager_UnPaused(object sender, EventArgs e)
        {
            // Pause length. Example: paused at 10 s and resumed at 14 s gives 4, so a lane started
            // at 8 s now counts from 12 s.
            float offSet = Time.time - _pauseStartTime;
            _pauseStartTime = 0f;

            //in case we started a car repair, while paused, lets move forward its start time to account for the time that we were paused.
            for(int i = 0; i < _carLaneStartTimes.Length; i++)
            {
                float startTime = _carLaneStartTimes[i];
                // Idle lanes that hold 0 stay at 0.
                startTime = startTime > 0f ? startTime + offSet : 0f;
                _carLaneStartTimes[i] = startTime;
            }
        }

        private void Handle_LaneRepairsComplete(object sender, EventArgs e)
        {
            CarLaneBehaviour lane = sender as CarLaneBehaviour;
            float currentTime = Time.time;

            // The first lane with a matching name wins, so lanes that share a name all resolve to
            // the lowest index.
            for(int i = 0; i < _carLanes.Length; i++)
            {
                //compare by gameObject name
                if(lane.gameObject.name == _carLanes[i].gameObject.name)
                {
                    float repairTime = currentTime - _carLaneStartTimes[i];
                    // Clearing the slot marks the lane idle and keeps a later unpause from
                    // shifting it.
                    _carLaneStartTimes[i] = 0f;

                    UpdateAchievements(repairTime);
                    return;
                }
            }
        }

        private void UpdateAchievements(float time)
        {
            //if we finished faster than a requirement, it means that we met the requirement, so remove it
            for(int i = _timeRequirements.Count - 1; i >= 0; i--)
            {
                if(time < _timeRequirements[i].TargetTime)
                {
                    // Time achievements are all-or-nothing, so only 1 is ever written here.
                    PlayerPrefsAdapter.SetFloat(_timeRequirements[i].AchievementKey, 1f);
                    _timeRequirements.RemoveAt(i);
                    // Because of the break, one completion clears at most one requirement: the
                    // last one in list order whose target the time beats. For example, with
                    // targets 30 and 20 in that order, a 15 s repair clears only the 20 s entry.
                    break;

                }
            }

            if(_timeRequirements.Count == 0)
            {
                UnregisterCarLanes();
                UnregisterGameManager();
                enabled = false;
            }
        }

        private void Handle_LaneInitialized(object sender, EventArgs e)
        {
            //start timing the repairs
            CarLaneBehaviour lane = sender as CarLaneBehaviour;

            for(int i = 0; i < _carLanes.Length; i++)
            {
                // Unlike the completion handler, this one matches lanes by reference rather than
                // by name.
                if(lane == _carLanes[i])
                {
                    _carLaneStartTimes[i] = Time.time;
                    return;
                }
            }
        }

        #endregion

        /// <summary>
        /// Nothing is restored here, because a time requirement has no partial progress to reload.
        /// </summary>
        private void PurgeRequirements()
        {
            for(int i = _timeRequirements.Count - 1; i >= 0; i--)
            {
                float value = PlayerPrefsAdapter.GetFloat(_timeRequirements[i].AchievementKey);
                if(value >= 1f)
                {
                    _timeRequirements.RemoveAt(i);
                }
            }
        }

        private void OnDestroy()
        {
            UnregisterCarLanes();
            UnregisterGameManager();
        }
    }

    [Serializable]
    internal class CarRepairTimeRequirement
    {
        [SytavanPref]
        public string AchievementKey;
        public float TargetTime;
    }
}
