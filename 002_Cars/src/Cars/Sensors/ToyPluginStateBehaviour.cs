/*
 * Keeps PluggedIn in step with the car: on Awake it subscribes to the toy adapter singleton,
 * stores each plugged-in value it reports and raises the value again, and it unsubscribes on
 * destroy.
 */
using System;
using Cars.ToyAdapter;
using Cars.Utils;
using UnityEngine;

namespace Cars.Sensors
{
	/// <summary>
	/// Keeps whether the car is on its charger, from each plugged-in reply the car sends.
	/// </summary>
	public class ToyPluginStateBehaviour : MonoBehaviour
	{
		private LMQToyAdapterBehaviour _toyAdapter;

		public event EventHandler<BooleanEventArgs> PluginStateReceived;

		public bool PluggedIn { get; private set; }

		private void Awake()
		{
			_toyAdapter = SingletonBehaviour<LMQToyAdapterBehaviour>.Instance;
			_toyAdapter.BatteryPluggedInStateReceived += ToyAdapter_BatteryPluggedInStateReceived;
		}

		private void ToyAdapter_BatteryPluggedInStateReceived(object sender, BooleanEventArgs e)
		{
			// PluggedIn is set before the event is raised, so listeners that read it see the new
			// value.
			PluggedIn = e.Value;
			PluginStateReceived.Raise(this, e);
		}

		private void OnDestroy()
		{
			if (_toyAdapter != null)
			{
				_toyAdapter.BatteryPluggedInStateReceived -= ToyAdapter_BatteryPluggedInStateReceived;
			}
		}
	}
}
