/*
 * Base for racers: a subclass advances _trackPosition, sets _hasFinishedRace and raises
 * FinishedRace from its DriveUpdate.
 */
using System;
using UnityEngine;

namespace Cars.Racing.Racer
{
	public abstract class AbstractRacer : IRacer
	{
		public abstract float Velocity { get; }
		public float TrackPosition => _trackPosition;
		public bool HasFinishedRace => _hasFinishedRace;
		protected float _trackPosition;
		protected bool _hasFinishedRace;

		public abstract void Reset();
		public abstract void DriveUpdate(float trackLength);

		public abstract event EventHandler<EventArgs> FinishedRace;
	}
}
