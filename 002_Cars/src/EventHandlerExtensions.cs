using System;

/// <summary>
/// Raises an event only when it has subscribers, so callers need no null check.
/// </summary>
public static class EventHandlerExtensions
{
	public static void Raise<T>(this EventHandler<T> handler, object sender, T e)
	{
		if (handler != null)
		{
			handler(sender, e);
		}
	}

	public static void Raise(this EventHandler<EventArgs> handler, object sender)
	{
		Raise(handler, sender, EventArgs.Empty);
	}

	public static void Raise(this EventHandler<EventArgs> handler)
	{
		Raise(handler, null, EventArgs.Empty);
	}
}
