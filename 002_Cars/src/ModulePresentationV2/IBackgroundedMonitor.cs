/*
 * Raises Backgrounded and UnBackgrounded, plus a separate ManuallyUnBackgrounded event.
 */
using System;

namespace ModulePresentationV2
{
	public interface IBackgroundedMonitor
    {
        event EventHandler<EventArgs> Backgrounded;

        event EventHandler<EventArgs> UnBackgrounded;
        event EventHandler<EventArgs> ManuallyUnBackgrounded;
	}
}
