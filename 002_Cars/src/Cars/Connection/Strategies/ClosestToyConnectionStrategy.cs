/*
 * Decides which discovered toy may connect during a scan. Each discovery report updates a per-name
 * record of signal strength and expiry time. Once the poll window has passed, the strongest
 * recorded signal is chosen. The adapter calls OnStartedLookingForToys to reset state and start
 * the window, then IsToyConnectionAllowed once per discovery. Only a report for the current
 * strongest toy returns true.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Cars.Connection.Strategies
{
	public class ClosestToyConnectionStrategy : AbstractToyConnectionStrategy
	{
		/// <summary>
		/// Length of the listening window: no toy is allowed until this many real-time seconds
		/// after OnStartedLookingForToys.
		/// </summary>
		[SerializeField]
		private float _pollDurationSeconds = 2.5f;
		[SerializeField]
		private float _secondsToStaleToy = 1.0f;

		private float _pollCompletionTime;

		private ToyRssiTime? _closestToy;
		private Dictionary<string, ToyRssiTime> _discoveredToys = new Dictionary<string, ToyRssiTime>();

		private IToyBoxAdapter _toyBoxAdapter;

		private void UpdateToy(string toyName, sbyte rssi)
		{
			if(_discoveredToys.ContainsKey(toyName) == false)
			{
				_discoveredToys.Add(toyName, new ToyRssiTime(toyName, rssi, _secondsToStaleToy));
				Debug.Log(string.Format("{0} - {1}", toyName, rssi));
			}
			else
			{
				Debug.Log(string.Format("{0} - {1}", toyName, rssi));
				// ToyRssiTime is a struct, so the dictionary returns a copy; the modified copy
				// must be written back or the update is lost.
				ToyRssiTime toy = _discoveredToys[toyName];
				toy.Update(rssi, _secondsToStaleToy);
				_discoveredToys[toyName] = toy;
			}
		}

		public void UpdateClosestToy()
		{
			foreach(ToyRssiTime rssiTime in _discoveredToys.Values)
			{
				// Because the comparison is >=, a later entry with an equal signal replaces an
				// earlier one, and each entry is compared against whatever _closestToy already
				// holds.
				if(_closestToy == null || rssiTime.Rssi >= _closestToy.Value.Rssi)
				{
					_closestToy = rssiTime;
				}
			}
		}

		public override void OnStartedLookingForToys(IToyBoxAdapter toyBoxAdapter)
		{
			_closestToy = null;
			_discoveredToys.Clear();
			_toyBoxAdapter = toyBoxAdapter;
			_pollCompletionTime = Time.realtimeSinceStartup + _pollDurationSeconds;
		}

		public override bool IsToyConnectionAllowed(string toyName, sbyte rssi)
		{
			UpdateToy(toyName, rssi);
			// The current report was recorded just above, so the dictionary is non-empty and
			// UpdateClosestToy leaves _closestToy set.
			if(Time.realtimeSinceStartup > _pollCompletionTime)
			{
				UpdateClosestToy();
				Debug.Log("CLOSEST TOY: " + _closestToy.Value.Name + " TOY NAME: " + toyName);
				return _closestToy == null ? false : _closestToy.Value.Name == toyName;
			}
			return false;
		}

		private struct ToyRssiTime
		{
			public ToyRssiTime(string name, sbyte rssi, float secondsToTimeout)
				: this()
			{
				Name = name;
				Rssi = rssi;
				TimeOut = Time.realtimeSinceStartup + secondsToTimeout;
			}

			public string Name
			{
				 get;
				 private set;
			}

			public sbyte Rssi
			{
				 get;
				 private set;
			}

			public float TimeOut
			{
				 get;
				 private set;
			}

			public bool IsStale(float secondsToStaleToy)
			{
				return Time.realtimeSinceStartup < TimeOut;
			}

			public void Update(sbyte rssi, float secondsToTimeout)
			{
				Rssi = rssi;
				TimeOut = Time.realtimeSinceStartup + secondsToTimeout;
			}
		}
	}
}
