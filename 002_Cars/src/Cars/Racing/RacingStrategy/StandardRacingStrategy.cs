/*
 * Opponent speed rule that adds the racer's acceleration each frame and clamps the result between
 * zero and the racer's maximum speed, regardless of track position.
 */
using Cars.Racing.Racer;
using UnityEngine;

namespace Cars.Racing.RacingStrategy
{
    public class StandardRacingStrategy : AbstractRacingStrategy
    {
        private StandardRacingStrategyDataScriptableObject _strategyData;

        public StandardRacingStrategy(StandardRacingStrategyDataScriptableObject data)
        {
            _strategyData = data;
        }

        public override float GetSpeed(OpponentRacer racer, float trackLength)
        {
            // The increase is scaled by frame time: a rate of 10 over a 0.02 s frame adds 0.2.
            var speed = racer.Velocity + racer.RacerData.AccelerationRate * Time.deltaTime;

            return Mathf.Clamp(speed, 0f, racer.RacerData.MaxSpeed);
        }
    } 
}
