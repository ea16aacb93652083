/*
 * Scene component that reports when the assigned connection container starts connecting. In Awake
 * it wraps the container in an OnConnectingMonitor and passes each report on through OnReported.
 * CleanUp, also called from OnDestroy, detaches the inner monitor.
 */
using System;
using Cars.Connection;
using UnityEngine;

namespace ModulePresentationV2
{
	public class OnRobotConnectingMonitorBehaviour : AbstractMonitorBehaviour
	{
		[SerializeField] private ConnectionControllerContainerBehaviour _connectionControllerContainer;
		
		private IConnectionStateMonitor _connectionStateMonitor;
		private OnConnectingMonitor _connectingMonitor;

		private void Awake()
		{
			// The container must be assigned in the Inspector before Awake, because the monitor
			// subscribes to it immediately.
			_connectionStateMonitor = _connectionControllerContainer;
			_connectingMonitor = new OnConnectingMonitor (_connectionStateMonitor);
			_connectingMonitor.Reported += ConnectingMonitor_Reported;
		}

		private void ConnectingMonitor_Reported (object sender, EventArgs e)
		{
			OnReported (e);
		}
		
		#region implemented abstract members of AbstractMonitorBehaviour
		public override void CleanUp ()
		{
			// The check covers destruction of a component whose Awake never ran.
			if (_connectingMonitor != null)
				_connectingMonitor.CleanUp ();
		}
		#endregion
		
		private void OnDestroy()
		{
			CleanUp ();
		}
	}
}
