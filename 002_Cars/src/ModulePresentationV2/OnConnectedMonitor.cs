/*
 * Adapts a connection-state monitor's Connected event into the IMonitor Reported event. It
 * subscribes in the constructor, and CleanUp detaches it. The connection-state args are passed on
 * unchanged.
 */
using System;
using Cars.Connection;

namespace ModulePresentationV2
{
	public class OnConnectedMonitor : IMonitor
	{
		public event EventHandler<EventArgs> Reported;

		private IConnectionStateMonitor _stateMonitor;
		
		public OnConnectedMonitor(IConnectionStateMonitor stateMonitor)
		{
			_stateMonitor = stateMonitor;
			_stateMonitor.Connected += StateMonitor_Connected;
			
		}

		void StateMonitor_Connected (object sender, LMQConnectionStateEventArgs e)
		{
			if (Reported != null)
				Reported (this, e);
		}

		#region IMonitor implementation
		
		public void CleanUp ()
		{
			if (_stateMonitor != null)
				_stateMonitor.Connected -= StateMonitor_Connected;
		}
		
		#endregion
		
	}
}
