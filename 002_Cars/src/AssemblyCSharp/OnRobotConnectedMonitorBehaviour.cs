/*
 * Turns connection events from a container assigned in the scene into monitor reports. In Start it
 * wraps the container in an OnConnectedMonitor and passes each Connected report on through the
 * base Reported event. CleanUp, which also runs in OnDestroy, detaches the inner monitor from the
 * container.
 */
using UnityEngine;
using ModulePresentationV2;
using System;
using Cars.Connection;

namespace AssemblyCSharp
{
	public class OnRobotConnectedMonitorBehaviour : AbstractMonitorBehaviour
	{
		[SerializeField] private ConnectionControllerContainerBehaviour _connectionContainerBehaviour;

		private OnConnectedMonitor _connectedMonitor;

		private IConnectionStateMonitor _connectionStateMonitor;
		public IConnectionStateMonitor ConnectionStateMonitor
		{
			get
			{
				// The container is kept behind the interface on the first read. While the field is
				// unassigned, every read returns null.
				if (_connectionStateMonitor == null)
				{
					_connectionStateMonitor = _connectionContainerBehaviour;
				}
				return _connectionStateMonitor;
			}
		}

		private void Start()
		{
			_connectedMonitor = new OnConnectedMonitor (ConnectionStateMonitor);
			// The subscription happens in Start, after all Awake calls. The connecting and
			// disconnected behaviours subscribe in Awake instead.
			_connectedMonitor.Reported += ConnectedMonitor_Reported;
		}

		void ConnectedMonitor_Reported (object sender, EventArgs e)
		{
			OnReported (e);
		}
		#region implemented abstract members of AbstractMonitorBehaviour
		public override void CleanUp ()
		{
			if (_connectedMonitor != null)
				_connectedMonitor.CleanUp ();
		}
		#endregion

		private void OnDestroy()
		{
			CleanUp ();
		}
	}
	
}
