/*
 * Keeps the car's battery level. A coroutine asks the toy adapter for it every _pollSeconds while
 * the car is in one of three connected states. The adapter's answer updates BatteryPercentage and
 * raises BatteryPercentageChanged, but only when the value differs from the last one.
 */
using System;
using System.Collections;
using Cars.ToyAdapter;
using Cars.Utils;
using Sytavan;
using UnityEngine;

namespace Cars.Sensors
{
	/// <summary>
	/// Asks the connected car for its battery level every _pollSeconds and keeps the last answer.
	/// </summary>
	public class ToyBatteryPercentageBehaviour : MonoBehaviour
	{
		[SerializeField]
		private float _pollSeconds = 30f;

		private LMQToyAdapterBehaviour _toyAdapter;

		public event EventHandler<FloatEventArgs> BatteryPercentageChanged;

		public float BatteryPercentage { get; private set; }

		private void Awake()
		{
			_toyAdapter = SingletonBehaviour<LMQToyAdapterBehaviour>.Instance;
			_toyAdapter.BatteryPercentageReceived += ToyAdapter_BatteryPercentageReceived;
		}

		private IEnumerator Start()
		{
			while (true)
			{
				// In any other state no request is sent, but the loop still waits and tries again
				// on the next round.
				if (_toyAdapter.State == ToyState.Connected || _toyAdapter.State == ToyState.Handshook || _toyAdapter.State == ToyState.ProtocolRevalidated)
				{
					_toyAdapter.RequestBatteryPercentage();
				}
				yield return new WaitForSeconds(_pollSeconds);
			}
		}

		private void ToyAdapter_BatteryPercentageReceived(object sender, FloatEventArgs e)
		{
			// This is an exact float comparison, and BatteryPercentage starts at 0, so a first
			// answer of 0 raises nothing.
			if (e.Value != BatteryPercentage)
			{
				BatteryPercentage = e.Value;
				BatteryPercentageChanged.Raise(this, e);
			}
		}

		private void OnDestroy()
		{
			if (_toyAdapter != null)
			{
				_toyAdapter.BatteryPercentageReceived -= ToyAdapter_BatteryPercentageReceived;
			}
		}
	}
}
