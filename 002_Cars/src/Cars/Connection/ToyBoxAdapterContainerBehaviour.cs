/*
 * Unity component that exposes the adapter from ToyBoxAdapterSingleton as an IToyBoxAdapter. Every
 * call is forwarded to that adapter, and every event it raises is re-raised here with the original
 * sender and arguments. Handlers attach in Awake and detach in OnDestroy, so scene objects can
 * listen through this component for its lifetime only.
 */
using Cars.Connection.Strategies;
using Cars.Utils;
using UnityEngine;

namespace Cars.Connection
{
	public class ToyBoxAdapterContainerBehaviour : MonoBehaviour, IToyBoxAdapter
	{
		private IToyBoxAdapter _toyBoxAdapter;

		public string LastConnectedToyName
		{
			get { return _toyBoxAdapter.LastConnectedToyName; }
		}

		public event System.EventHandler<StringEventArgs> Connecting;
		public event System.EventHandler<ToyAdapterEventArgs> ToyReady;
		public event System.EventHandler<ToyPutAwayAdapterEventArgs> ToyPutAway;
		public event System.EventHandler<ToyAdapterEventArgs> ToyCorrupt;
		public event System.EventHandler<ToyAdapterEventArgs> ToyFailedToConnect;

		/// <summary>
		/// Until Awake runs, _toyBoxAdapter is null, so any forwarded member called earlier throws
		/// a NullReferenceException.
		/// </summary>
		private void Awake()
		{
			_toyBoxAdapter = ToyBoxAdapterSingleton.Instance;
			_toyBoxAdapter.Connecting += _toyBoxAdapter_Connecting;
			_toyBoxAdapter.ToyReady += _toyBoxAdapter_ToyReady;
			_toyBoxAdapter.ToyPutAway += _toyBoxAdapter_ToyPutAway;
			_toyBoxAdapter.ToyCorrupt += _toyBoxAdapter_ToyCorrupt;
			_toyBoxAdapter.ToyFailedToConnect += _toyBoxAdapter_ToyFailedToConnect;
		}

		private void OnDestroy()
		{
			if(_toyBoxAdapter != null)
			{
				_toyBoxAdapter.Connecting -= _toyBoxAdapter_Connecting;
				_toyBoxAdapter.ToyReady -= _toyBoxAdapter_ToyReady;
				_toyBoxAdapter.ToyPutAway -= _toyBoxAdapter_ToyPutAway;
				_toyBoxAdapter.ToyCorrupt -= _toyBoxAdapter_ToyCorrupt;
				_toyBoxAdapter.ToyFailedToConnect -= _toyBoxAdapter_ToyFailedToConnect;
			}
		}

		private void _toyBoxAdapter_Connecting(object sender, StringEventArgs e)
		{
			// The sender stays the inner adapter, not this component.
			Connecting.Raise(sender, e);
		}

		private void _toyBoxAdapter_ToyFailedToConnect(object sender, ToyAdapterEventArgs e)
		{
			ToyFailedToConnect.Raise(sender, e);
		}

		private void _toyBoxAdapter_ToyPutAway(object sender, ToyPutAwayAdapterEventArgs e)
		{
			ToyPutAway.Raise(sender, e);
		}

		private void _toyBoxAdapter_ToyReady(object sender, ToyAdapterEventArgs e)
		{
			ToyReady.Raise(sender, e);
		}

		private void _toyBoxAdapter_ToyCorrupt(object sender, ToyAdapterEventArgs e)
		{
			ToyCorrupt.Raise(sender, e);
		}

		/// <summary>
		/// Forwards to the adapter obtained in Awake, so any other holder of that same instance is
		/// affected too.
		/// </summary>
		public void Cleanup()
		{
			_toyBoxAdapter.Cleanup();
		}

		public bool ConnectByName(string toyName)
		{
			return _toyBoxAdapter.ConnectByName(toyName);
		}

		public void LookForToys(string filter)
		{
			_toyBoxAdapter.LookForToys(filter);
		}

		/// <summary>
		/// The strategy runs inside the forwarded adapter, and its outcome arrives here as a
		/// Connecting event.
		/// </summary>
		public void LookForToys(AbstractToyConnectionStrategy strategy)
		{
			_toyBoxAdapter.LookForToys(strategy);
		}

		public void PutAway(Sytavan.IToy toy)
		{
			_toyBoxAdapter.PutAway(toy);
		}

		public void StopLookingForToys()
		{
			_toyBoxAdapter.StopLookingForToys();
		}
	}
}
