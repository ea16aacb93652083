using System;
using Cars.ToyAdapter;
using Cars.Utils;
using Sytavan;
using UnityEngine;

namespace Cars.Connection
{
	/// <summary>
	/// The connection controller: it hands each car the toy box makes ready to the toy adapter, so
	/// the app's commands reach it, and tells the scene when a car is connecting, connected and gone.
	/// </summary>
	public class ConnectionControllerContainerBehaviour : MonoBehaviour, IConnectionStateMonitor
	{
		private IToyBoxAdapter _toyBoxAdapter;

		public event EventHandler<LMQConnectionStateEventArgs> Connected;
		public event EventHandler<LMQConnectionStateEventArgs> Connecting;
		public event EventHandler<LMQConnectionStateEventArgs> Disconnected;

		private void Awake()
		{
			_toyBoxAdapter = SingletonBehaviour<ToyBoxAdapterSingleton>.Instance;
			_toyBoxAdapter.Connecting += ToyBoxAdapter_Connecting;
			_toyBoxAdapter.ToyReady += ToyBoxAdapter_ToyReady;
			_toyBoxAdapter.ToyPutAway += ToyBoxAdapter_ToyPutAway;
		}

		private void ToyBoxAdapter_Connecting(object sender, StringEventArgs e)
		{
			Connecting.Raise(this, new LMQConnectionStateEventArgs());
		}

		private void ToyBoxAdapter_ToyReady(object sender, ToyAdapterEventArgs e)
		{
			var car = e.Toy as LMQToy;
			if (car != null)
			{
				SingletonBehaviour<LMQToyAdapterBehaviour>.Instance.SetNativeLMQToy(car);
				Connected.Raise(this, new LMQConnectionStateEventArgs());
			}
		}

		private void ToyBoxAdapter_ToyPutAway(object sender, ToyPutAwayAdapterEventArgs e)
		{
			Disconnected.Raise(this, new LMQConnectionStateEventArgs());
		}

		private void OnDestroy()
		{
			if (_toyBoxAdapter != null)
			{
				_toyBoxAdapter.Connecting -= ToyBoxAdapter_Connecting;
				_toyBoxAdapter.ToyReady -= ToyBoxAdapter_ToyReady;
				_toyBoxAdapter.ToyPutAway -= ToyBoxAdapter_ToyPutAway;
			}
		}
	}
}
