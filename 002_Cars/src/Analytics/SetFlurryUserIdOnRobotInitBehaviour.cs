/*
 * When the connection monitor reports a connection, sets the Flurry user id to the toy adapter
 * container's Identifier. The state monitor comes from the connection controller container, set in
 * Awake or on demand by the property. Start wraps it in an OnConnectedMonitor and subscribes, and
 * OnDestroy unsubscribes.
 */
using Cars.Connection;
using Cars.ToyAdapter;
using ModulePresentationV2;
using UnityEngine;

namespace Analytics
{
	public class SetFlurryUserIdOnRobotInitBehaviour : MonoBehaviour
	{
		[SerializeField]
		ConnectionControllerContainerBehaviour _connectionControllerContainer;

		[SerializeField]
		FlurryAdapterBehaviour _flurryAdapter;

		[SerializeField]
		LMQToyAdapterContainerBehaviour _lmqToyAdapterContainer;

		OnConnectedMonitor _connectedMonitor;
		IConnectionStateMonitor _connectionStateMonitor;

		public IConnectionStateMonitor ConnectionStateMonitor
		{
			get {
				// Filling the field here as well covers reads that happen before Awake has run.
				if (_connectionStateMonitor == null)
				{
					_connectionStateMonitor = _connectionControllerContainer;
				}
				return _connectionStateMonitor;
			}
		}


		void Awake()
		{
			if (_connectionStateMonitor == null)
			{
				_connectionStateMonitor = _connectionControllerContainer;
			}
		}

		void Start()
		{
			_connectedMonitor = new OnConnectedMonitor(ConnectionStateMonitor);
			_connectedMonitor.Reported += ConnectedMonitor_Reported;
		}

		void ConnectedMonitor_Reported(object sender, System.EventArgs e)
		{
			_flurryAdapter.SetUserId(_lmqToyAdapterContainer.Identifier);
		}

		void OnDestroy()
		{
			// Skips unsubscribing if Start never ran and so no monitor was created.
			if (_connectedMonitor != null)
			{
				_connectedMonitor.Reported -= ConnectedMonitor_Reported;
			}
		}
	}
}
