namespace Cars.Racing.RacingStrategy
{
    /// <summary>
    /// How a virtual opponent races.
    /// </summary>
    public enum RaceStrategyType
    {
        Standard,
        FastFinish
    }
}
