/*
 * Builds the runtime strategy that matches a data asset's StrategyType, casting the asset to the
 * matching concrete data type.
 */
namespace Cars.Racing.RacingStrategy
{
    public static class RacingStrategyFactory
    {
        public static AbstractRacingStrategy BuildStrategy(AbstractRacingStrategyDataScriptableObject data)
        {
            switch (data.StrategyType)
            {
                case RaceStrategyType.Standard:
                    return new StandardRacingStrategy((StandardRacingStrategyDataScriptableObject)data);
                case RaceStrategyType.FastFinish:
                    return new FastFinishRacingStrategy((FastFinishRacingStrategyDataScriptableObject)data);
                default:
                    // Unknown types return null. An asset that reports a type its class does not
                    // match throws InvalidCastException at the cast.
                    return null;
            }
        }
    } 
}
