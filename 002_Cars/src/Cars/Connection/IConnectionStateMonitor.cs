using System;

namespace Cars.Connection
{
	/// <summary>
	/// Tells when the car is being connected, is connected and ready for commands, and is gone.
	/// </summary>
	public interface IConnectionStateMonitor
	{
		event EventHandler<LMQConnectionStateEventArgs> Connected;
		event EventHandler<LMQConnectionStateEventArgs> Connecting;
		event EventHandler<LMQConnectionStateEventArgs> Disconnected;
	}

	public class LMQConnectionStateEventArgs : EventArgs
	{
	}
}
