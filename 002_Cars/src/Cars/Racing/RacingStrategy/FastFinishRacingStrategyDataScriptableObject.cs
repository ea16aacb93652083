/*
 * Data asset for the fast-finish strategy. It holds the track fraction at which full speed unlocks
 * and the multiplier applied to maximum speed before that point.
 */
namespace Cars.Racing.RacingStrategy
{
    [UnityEngine.CreateAssetMenu(fileName = "FastFinishStrategyData", menuName = "Racing/RacingStrategyData/FastFinish")]
    public class FastFinishRacingStrategyDataScriptableObject : AbstractRacingStrategyDataScriptableObject
    {
        [UnityEngine.SerializeField]
        [UnityEngine.Range(0f, 1f)]
        private float _maxSpeedPoint;
        [UnityEngine.SerializeField]
        private float _reducedMaxSpeedPercentage;

        public float MaxSpeedPoint { get { return _maxSpeedPoint; } }
        public float RestrainedMaxSpeedPercentage { get { return _reducedMaxSpeedPercentage; } }
        public override RaceStrategyType StrategyType
        {
            get 
            {
                return RaceStrategyType.FastFinish;
            }
        }
    } 
}
