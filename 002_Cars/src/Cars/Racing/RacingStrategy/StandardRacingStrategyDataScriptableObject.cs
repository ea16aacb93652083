/*
 * Data asset for the standard strategy. It holds no settings and only reports the Standard type,
 * so the factory can build the matching strategy.
 */
namespace Cars.Racing.RacingStrategy
{
    [UnityEngine.CreateAssetMenu(fileName = "StandardRacingStrategyData", menuName = "Racing/RacingStrategyData/Standard")]
    public class StandardRacingStrategyDataScriptableObject : AbstractRacingStrategyDataScriptableObject
    {
        public override RaceStrategyType StrategyType
        {
            get
            {
                return RaceStrategyType.Standard;
            }
        }
    } 
}
