using Cars.Utils;
using ValneRen;
using System;
using UnityEngine;

namespace Cars.Achievements
{
    /// <summary>
    /// Counts Reported events from _monitor until _targetCount is reached, saving the count as a
    /// fraction of the target.
    /// </summary>
    public class ReporterCountAchievementBehaviour : AbstractAchievementReporter
    {
        [SerializeField]
        private ModulePresentationV2.AbstractMonitorBehaviour _monitor;
		[SytavanPref]
        [SerializeField]
        private string _achievementKey;
        [SerializeField]
        private int _targetCount;
        [SerializeField]
        private bool _persistent;

        private int _currentCount;

        public override event EventHandler<StringEventArgs> AchievementEarned;

        void OnEnable()
        {
            // The stored fraction is turned back into a count by truncation. Subscribing in
            // OnEnable and unsubscribing in OnDisable keeps exactly one handler attached across
            // enable cycles.
            float fromAchievementData = PlayerPrefsAdapter.GetFloat(_achievementKey);//could be fraction or previous value
            _currentCount = (int)(fromAchievementData * _targetCount);

            // A completed achievement disables itself before subscribing, and OnDisable's
            // unregister then has nothing to remove.
            if(_currentCount >= _targetCount)
            {
                enabled = false;
                return;
            }

            _monitor.Reported += _monitor_Reported;
        }

        private void _monitor_Reported(object sender, EventArgs e)
        {
            _currentCount++;
            // Example: 3 reports with a target of 4 give 0.75. With _persistent off, nothing is
            // stored until the value reaches 1.
            float value = (float)_currentCount / (float)_targetCount;
            
            if(_persistent)
            {
                //if we're persistent then we need to save the ratio of current to target count, even if archieved. This is saved as a decimal
                PlayerPrefsAdapter.SetFloat(_achievementKey, value);

                if(value >= 1f)
                {
                    
                    UnregisterMonitor();
                    enabled = false;
                }
            }
            else
            {
                //not persistent. this means that if we've archieved the achievement then whip it in the playerprefs, otherwise dont store the
                //incremental values anywere. the next time we need this achievement, we'll start again
                if(value >= 1f)
                {
                    PlayerPrefsAdapter.SetFloat(_achievementKey, value);
                    UnregisterMonitor();
                    enabled = false;
                }
            }
        }

        private void UnregisterMonitor()
        {
            if(_monitor != null)
            {
                _monitor.Reported -= _monitor_Reported;
            }
        }

        void OnDisable()
        {
            UnregisterMonitor();
        }
    }
}
