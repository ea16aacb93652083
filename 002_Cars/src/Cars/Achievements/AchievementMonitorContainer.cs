/*
 * Per-scene access point to the monitor singleton's view mode. The instance is fetched once in
 * Awake, and every getter, setter and method here goes through it. None of them may be used before
 * Awake has run.
 */
namespace Cars.Achievements
{
    using UnityEngine;

    public class AchievementMonitorContainer : MonoBehaviour
    {
        private AchievementMonitorBehaviour _achievementMonitor;

        private void Awake()
        {
            this._achievementMonitor = AchievementMonitorBehaviour.Instance;
        }

        public AchievementViewMode ViewMode
        {
            get
            {
                return this._achievementMonitor.ViewMode;
            }

            set
            {
                this._achievementMonitor.ViewMode = value;
            }
        }

        public void ActivateAchievementViewMode()
        {
            this._achievementMonitor.ViewMode = AchievementViewMode.Achievements;
        }

        public void ActivateTrophyViewMode()
        {
            this._achievementMonitor.ViewMode = AchievementViewMode.Trophies;
        }
    }
}
