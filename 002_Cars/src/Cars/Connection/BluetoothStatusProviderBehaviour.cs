/*
 * Wraps the SDK's static Bluetooth status provider in two behaviours. The singleton subscribes to
 * the static event and turns each report into one of two events. The container forwards requests
 * to the singleton and re-raises its events with itself as the sender, so scene listeners see the
 * container rather than the shared object.
 */
using System;
using Sytavan;
using UnityEngine;

namespace Cars.Connection
{
	/// <summary>
	/// Asks the SDK whether the phone's Bluetooth is on and tells the answer as BluetoothEnabled or
	/// BluetoothDisabled.
	/// </summary>
	public class BluetoothStatusProviderBehaviour : SingletonBehaviour<BluetoothStatusProviderBehaviour>, IBluetoothStateMonitor
	{
		public event EventHandler<EventArgs> BluetoothEnabled;
		public event EventHandler<EventArgs> BluetoothDisabled;

		private void Awake()
		{
			// The subscription is removed in OnDestroy. Otherwise the static event would keep a
			// reference to this destroyed behaviour and keep calling it.
			BluetoothStatusProvider.BluetoothStatusUpdated += BluetoothStatusProvider_BluetoothStatusUpdated;
		}

		public void RequestBluetoothState()
		{
			// The bridge is initialised on every request, before the status request goes out.
			Sytavan.Bridge.NativeBridge.Init();
			BluetoothStatusProvider.RequestBluetoothStatus();
		}

		private void BluetoothStatusProvider_BluetoothStatusUpdated(object sender, BluetoothStatusEventArgs e)
		{
			// Each status report raises exactly one of the two events, chosen by its flag.
			if (e.BluetoothEnabled)
			{
				BluetoothEnabled.Raise(this);
			}
			else
			{
				BluetoothDisabled.Raise(this);
			}
		}

		protected override void OnDestroy()
		{
			BluetoothStatusProvider.BluetoothStatusUpdated -= BluetoothStatusProvider_BluetoothStatusUpdated;
			base.OnDestroy();
		}
	}

	/// <summary>
	/// The scene's handle on the Bluetooth state, passing on the shared provider's answers.
	/// </summary>
	public class BluetoothStatusProviderContainerBehaviour : MonoBehaviour, IBluetoothStateMonitor
	{
		private IBluetoothStateMonitor _provider;

		public event EventHandler<EventArgs> BluetoothEnabled;
		public event EventHandler<EventArgs> BluetoothDisabled;

		private void Awake()
		{
			// The container has no state of its own. It reads the singleton's Instance once in
			// Awake, and every later call and event goes through that reference.
			_provider = SingletonBehaviour<BluetoothStatusProviderBehaviour>.Instance;
			_provider.BluetoothEnabled += Provider_BluetoothEnabled;
			_provider.BluetoothDisabled += Provider_BluetoothDisabled;
		}

		public void RequestBluetoothState()
		{
			// The answer does not come back from this call. It arrives later through the
			// provider's events, which the handlers below pass on.
			_provider.RequestBluetoothState();
		}

		private void Provider_BluetoothEnabled(object sender, EventArgs e)
		{
			BluetoothEnabled.Raise(this);
		}

		private void Provider_BluetoothDisabled(object sender, EventArgs e)
		{
			BluetoothDisabled.Raise(this);
		}

		private void OnDestroy()
		{
			// The container unsubscribes only if Awake stored a provider, so a container that
			// never woke does not touch the singleton.
			if (_provider != null)
			{
				_provider.BluetoothEnabled -= Provider_BluetoothEnabled;
				_provider.BluetoothDisabled -= Provider_BluetoothDisabled;
			}
		}
	}
}
