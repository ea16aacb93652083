/*
 * Counts successful car repairs across the given lanes and reports repair-count achievements as
 * their targets are reached. A persistent monitor keeps its progress between sessions as a 0 to 1
 * fraction. A non-persistent monitor counts only within one game and is reset to zero when the
 * game is quit or finished. Start drops monitors whose key already holds 1 or more, restores
 * persistent counts from their saved fractions, then subscribes to the game manager and every
 * lane. A monitor that meets its requirement raises AchievementEarned with its key and is removed.
 */
using Cars.PitStopPanic;
using Cars.Utils;
using ValneRen;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cars.Achievements
{
    public class PitStopPanicCarRepairCountAchievementBehaviour : AbstractAchievementReporter
    {
        [SerializeField]
        private PitStopPanicGameManagerBehaviour _gameManager;
        [SerializeField]
        private CarLaneBehaviour[] _carLanes;
        [SerializeField]
        private List<CarRepairCountAchievementMonitor> _monitors;

        public override event EventHandler<StringEventArgs> AchievementEarned;

        private void Start()
        {
            //do one initial purge and see if we even need this behaviour running
            PurgeMonitors();
            if(_monitors.Count == 0)
            {
                enabled = false;
                return;
            }

            SetPersistentMonitorRepairCounts();
            _gameManager.GameQuit += _gameManager_GameQuit;
            _gameManager.GameFinished += _gameManager_GameFinished;
            for (int i = 0; i < _carLanes.Length; i++)
            {
                _carLanes[i].RepairsSucceeded += Handle_RepairsSucceeded;
            }
        }

        private void Handle_RepairsSucceeded(object sender, RepairsSucceededEventArgs e)
        {
            // Each repair increments every remaining monitor. Iterating backwards keeps RemoveAt
            // from skipping entries.
            for(int i = _monitors.Count - 1; i >= 0; i--)
            {
                _monitors[i].RepairCount++;

                bool requirementMet = _monitors[i].RepairCount >= _monitors[i].RepairRequirement;
                // Non-persistent monitors store a value only once met, so their partial progress
                // is never saved.
                if (_monitors[i].Persistent || requirementMet)
                {
                    // Example: 7 repairs against a requirement of 10 stores 0.7. The clamp caps
                    // any overshoot at 1.
                    float value = (float)_monitors[i].RepairCount / (float)_monitors[i].RepairRequirement;
                    value = Mathf.Clamp(value, 0f, 1f);
                    PlayerPrefsAdapter.SetFloat(_monitors[i].AchievementKey, value);
                }

                if(requirementMet)
                {
                    AchievementEarned.Raise(this, new StringEventArgs(_monitors[i].AchievementKey));
                    _monitors.RemoveAt(i);
                }
            }
        }

        private void PurgeMonitors()
        {
            for(int i = _monitors.Count - 1; i >= 0; i--)
            {
                if(PlayerPrefsAdapter.GetFloat(_monitors[i].AchievementKey) >= 1f)
                {
                    _monitors.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Non-persistent counts restart at zero so that progress from one game does not carry into
        /// the next.
        /// </summary>
        private void ResetNonPersistentMonitors()
        {
            for(int i = 0; i < _monitors.Count; i++)
            {
                if(!_monitors[i].Persistent)
                {
                    _monitors[i].RepairCount = 0;
                }
            }
        }

        private void SetPersistentMonitorRepairCounts()
        {
            for(int i = 0; i < _monitors.Count; i++)
            {
                if(_monitors[i].Persistent)
                {
                    float achievementValue = PlayerPrefs.GetFloat(_monitors[i].AchievementKey);
                    // Rounds to the nearest whole count, with halves going away from zero. This
                    // turns a stored 0.7 with a requirement of 10 back into 7 even if the float
                    // product lands slightly below 7.
                    _monitors[i].RepairCount = (int)Math.Round(achievementValue * _monitors[i].RepairRequirement, 0, MidpointRounding.AwayFromZero);
                }
            }
        }

        void _gameManager_GameQuit(object sender, EventArgs e)
        {
            ResetNonPersistentMonitors();
        }

        void _gameManager_GameFinished(object sender, EventArgs e)
        {
            ResetNonPersistentMonitors();
        }

        private void OnDestroy()
        {
            if (_gameManager != null)
            {
                _gameManager.GameQuit -= _gameManager_GameQuit;
                _gameManager.GameFinished -= _gameManager_GameFinished;
            }
            for (int i = 0; i < _carLanes.Length; i++)
            {
                if (_carLanes[i] != null)
                {
                    _carLanes[i].RepairsSucceeded -= Handle_RepairsSucceeded;
                }
            }
        }
    }

    [Serializable]
    internal class CarRepairCountAchievementMonitor
    {
        [SytavanPref]
        public string AchievementKey;
        [HideInInspector]
        public int RepairCount;
        public int RepairRequirement;
        public bool Persistent;
    }
}
