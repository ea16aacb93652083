/*
 * Base for opponent speed rules: GetSpeed returns a racer's new speed on each call, and Reset does
 * nothing by default.
 */
using Cars.Racing.Racer;
using System;

namespace Cars.Racing.RacingStrategy
{
	[Serializable]
	public abstract class AbstractRacingStrategy 
	{
		public abstract float GetSpeed(OpponentRacer racer, float trackLength);

		public virtual void Reset()
		{

		}
	}
}
