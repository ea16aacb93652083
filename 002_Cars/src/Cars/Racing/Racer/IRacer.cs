using System;

namespace Cars.Racing.Racer
{
	/// <summary>
	/// One car in a race: how fast it goes, how far along the track it is, and when it finishes.
	/// </summary>
	public interface IRacer
	{
		float Velocity { get; }

		float TrackPosition { get; }

		bool HasFinishedRace { get; }

		event EventHandler<EventArgs> FinishedRace;

		void Reset();

		void DriveUpdate(float trackLength);
	}
}
