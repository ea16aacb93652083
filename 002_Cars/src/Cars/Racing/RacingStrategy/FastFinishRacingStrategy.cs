/*
 * Opponent speed rule that accelerates at the racer's rate, but caps speed at a reduced fraction
 * of its maximum until the racer reaches a set fraction of the track. After that point, full
 * maximum speed is allowed.
 */
using Cars.Racing.Racer;
using UnityEngine;

namespace Cars.Racing.RacingStrategy
{
	public class FastFinishRacingStrategy : AbstractRacingStrategy
	{
		private FastFinishRacingStrategyDataScriptableObject _strategyData;

		public FastFinishRacingStrategy(FastFinishRacingStrategyDataScriptableObject strategyData)
		{
			_strategyData = strategyData;
		}

		public override float GetSpeed(OpponentRacer racer, float trackLength)
		{
			// Fraction of the track covered, compared against MaxSpeedPoint. For example, 600 of
			// 1000 with a point of 0.7 keeps the reduced cap.
			var trackPosition = racer.TrackPosition / trackLength;
			var speed = racer.Velocity + racer.RacerData.AccelerationRate * Time.deltaTime;

            if (trackPosition >= _strategyData.MaxSpeedPoint)
            {
				speed = Mathf.Clamp(speed, 0f, racer.RacerData.MaxSpeed);
			}
			else
            {
				speed = Mathf.Clamp(speed, 0f, _strategyData.RestrainedMaxSpeedPercentage * racer.RacerData.MaxSpeed);
			}

			return speed;
		}
	}
}
