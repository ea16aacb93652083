/*
 * A single Completed event for a monitored task.
 */
using System;

namespace ModulePresentationV2
{
	public interface ITaskMonitor
	{
		event EventHandler<EventArgs> Completed;
	}
}
