/*
 * Forwards clicks on the achievement list as reports from this monitor, optionally only for
 * achievements that are already earned.
 */
using Cars.AchievementRefactor;
using System;
using UnityEngine;

namespace Cars.Achievements
{
    public class ReportOnAchievementClickedBehaviour : ModulePresentationV2.AbstractMonitorBehaviour
    {
        [SerializeField]
        private AchievementListBehaviour _achievementList;
        [SerializeField]
        private bool _onlyEarned;

        void Start()
        {
            _achievementList.AchievementClicked += _achievementList_AchievementClicked;
        }

        void _achievementList_AchievementClicked(object sender, EventArgs e)
        {
            // When _onlyEarned is set, clicks on unearned entries are dropped before OnReported,
            // so listeners never see them.
            if(_onlyEarned && !_achievementList.ClickedAchievement.Earned)
            {
                return;
            }

            OnReported(e);
        }

        private void OnDestroy()
        {
            if (_achievementList != null)
            {
                _achievementList.AchievementClicked -= _achievementList_AchievementClicked;
            }
        }
    }
}
