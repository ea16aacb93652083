/*
 * Adapts a connection-state monitor's Disconnected event into the IMonitor Reported event. It
 * subscribes on construction and unsubscribes in CleanUp.
 */
using System;
using Cars.Connection;
namespace ModulePresentationV2
{
	public class OnRobotDisconnectedMonitor : IMonitor
	{
		public event EventHandler<EventArgs> Reported;

		private IConnectionStateMonitor _stateMonitor;

		public OnRobotDisconnectedMonitor (IConnectionStateMonitor stateMonitor)
		{
			_stateMonitor = stateMonitor;
			_stateMonitor.Disconnected += StateMonitor_Disconnected;
		}

		void StateMonitor_Disconnected (object sender, LMQConnectionStateEventArgs e)
		{
			// Sends EventArgs.Empty rather than the connection-state args, unlike the connected
			// and connecting monitors.
			if (Reported != null)
				Reported (this, EventArgs.Empty);
		}
		#region IMonitor implementation
		public void CleanUp ()
		{
			_stateMonitor.Disconnected -= StateMonitor_Disconnected;
		}
		#endregion
	}
}
