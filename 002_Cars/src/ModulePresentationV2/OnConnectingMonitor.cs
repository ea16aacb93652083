/*
 * Adapts a connection-state monitor's Connecting event into the IMonitor Reported event. It
 * forwards the original connection-state args and subscribes at construction. CleanUp removes the
 * subscription.
 */
using System;
using Cars.Connection;
namespace ModulePresentationV2
{
	public class OnConnectingMonitor : IMonitor
	{
		public event EventHandler<EventArgs> Reported;

		private IConnectionStateMonitor _stateMonitor;
		
		
		public OnConnectingMonitor (IConnectionStateMonitor stateMonitor)
		{
			_stateMonitor = stateMonitor;
			_stateMonitor.Connecting += StateMonitor_Connecting;
		}

		void StateMonitor_Connecting (object sender, LMQConnectionStateEventArgs e)
		{
			if (Reported != null)
				Reported (this, e);
		}
		
		#region IMonitor implementation
		
		public void CleanUp ()
		{
			if (_stateMonitor != null)
				_stateMonitor.Connecting -= StateMonitor_Connecting;
		}
		
		#endregion
		
	}
}
