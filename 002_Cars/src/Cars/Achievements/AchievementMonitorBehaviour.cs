/*
 * Singleton holding whether the achievements view or the trophies view is current. The two
 * Activate methods are parameterless equivalents of assigning ViewMode to the matching value.
 */
namespace Cars.Achievements
{
    public class AchievementMonitorBehaviour : SingletonBehaviour<AchievementMonitorBehaviour>
    {
        private AchievementViewMode _achievementViewMode;

        public AchievementViewMode ViewMode
        {
            get
            {
                return this._achievementViewMode;
            }

            set
            {
                this._achievementViewMode = value;
            }
        }

        public void ActivateAchievementViewMode()
        {
            this._achievementViewMode = AchievementViewMode.Achievements;
        }

        public void ActivateTrophyViewMode()
        {
            this._achievementViewMode = AchievementViewMode.Trophies;
        }
    }
}
