namespace Cars.Achievements
{
    /// <summary>
    /// Which list the achievements screen shows.
    /// </summary>
    public enum AchievementViewMode
    {
        Achievements,
        Trophies
    }
}
