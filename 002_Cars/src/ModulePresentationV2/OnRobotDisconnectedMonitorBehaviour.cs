/*
 * Scene component that reports robot disconnections from the assigned connection container. In
 * Awake it builds an OnRobotDisconnectedMonitor on the container and passes each report on through
 * OnReported. CleanUp runs from OnDestroy as well.
 */
using System;
using UnityEngine;
using Cars.Connection;

namespace ModulePresentationV2
{
	public class OnRobotDisconnectedMonitorBehaviour : AbstractMonitorBehaviour
	{
		[SerializeField] private ConnectionControllerContainerBehaviour _connectionContainerBehaviour;

		private IConnectionStateMonitor _connectionStateMonitor;
		private OnRobotDisconnectedMonitor _disconnectedMonitor;

		private void Awake()
		{
			// Subscribing in Awake means disconnections are caught from before any Start runs. The
			// container field must be set by then.
			_connectionStateMonitor = _connectionContainerBehaviour;
			_disconnectedMonitor = new OnRobotDisconnectedMonitor (_connectionStateMonitor);
			_disconnectedMonitor.Reported += DisconnectedMonitor_Reported;
		}

		void DisconnectedMonitor_Reported (object sender, EventArgs e)
		{
			OnReported (e);
		}

		#region implemented abstract members of AbstractMonitorBehaviour
		public override void CleanUp ()
		{
			// Skips detaching when Awake never created the monitor.
			if (_disconnectedMonitor != null)
				_disconnectedMonitor.CleanUp ();
		}
		#endregion
		
		private void OnDestroy()
		{
			CleanUp ();
		}
	}
}
