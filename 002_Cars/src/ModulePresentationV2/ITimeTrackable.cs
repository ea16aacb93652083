/*
 * Exposes a float CurrentTime and a TimeUpdated event that carries updates.
 */
using System;

namespace ModulePresentationV2
{
	public interface ITimeTrackable
	{
		float CurrentTime { get; }
		event EventHandler<TimeUpdatedEventArgs> TimeUpdated;
	}
}
