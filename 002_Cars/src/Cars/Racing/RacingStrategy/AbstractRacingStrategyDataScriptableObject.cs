/*
 * Base for strategy data assets; StrategyType tells the factory which strategy to build.
 */
namespace Cars.Racing.RacingStrategy
{
    public abstract class AbstractRacingStrategyDataScriptableObject : UnityEngine.ScriptableObject
    {
        public abstract RaceStrategyType StrategyType { get; }
    } 
}
