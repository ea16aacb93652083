/*
 * Wraps the ToyBox instance behind IToyBoxAdapter. It subscribes to the ToyBox events on
 * construction and re-raises them with this adapter as sender. It also starts scans that end in a
 * Connecting event naming the chosen toy. A scan either takes the first toy whose name passes a
 * prefix filter, or asks a connection strategy about each discovered toy. Cleanup detaches the
 * handlers from ToyBox.
 */
using Cars.Connection.Strategies;
using Cars.Utils;
using Sytavan;
using System;

namespace Cars.Connection
{
	public class ToyBoxAdapter : IToyBoxAdapter
	{
		private ToyBox _toyBox;
		private AbstractToyConnectionStrategy _activeStrategy;

		/// <summary>
		/// Null until the first ToyReady arrives from ToyBox.
		/// </summary>
		private string _lastConnectedToyName;

		public string LastConnectedToyName 
		{
			get { return _lastConnectedToyName; }
		}

		public event EventHandler<StringEventArgs> Connecting;
		public event EventHandler<ToyPutAwayAdapterEventArgs> ToyPutAway;
		public event EventHandler<ToyAdapterEventArgs> ToyReady;
		public event EventHandler<ToyAdapterEventArgs> ToyCorrupt;
		public event EventHandler<ToyAdapterEventArgs> ToyFailedToConnect;

		public ToyBoxAdapter()
		{
			_toyBox = ToyBox.Instance;
			_toyBox.ToyReady += _toyBox_ToyReady;
			_toyBox.ToyPutAway += _toyBox_ToyPutAway;
			_toyBox.ToyCorrupt += _toyBox_ToyCorrupt;
			_toyBox.ToyFailedToConnect += _toyBox_ToyFailedToConnect;
		}

		private void _toyBox_ToyReady(object sender, ToyReadyEventArgs e)
		{
			_lastConnectedToyName = e.Toy.Name;
			if(ToyReady != null)
			{
				ToyReady(this, new ToyAdapterEventArgs(e.Toy));
			}
		}

		private void _toyBox_ToyPutAway(object sender, ToyPutAwayEventArgs e)
		{
			if(ToyPutAway != null)
			{
				ToyPutAway(this, new ToyPutAwayAdapterEventArgs(e.Toy, e.Accidental));
			}
		}

		private void _toyBox_ToyCorrupt(object sender, ToyCorruptEventArgs e)
		{
			if(ToyCorrupt != null)
			{
				ToyCorrupt(this, new ToyAdapterEventArgs(e.Toy));
			}
		}

		private void _toyBox_ToyFailedToConnect(object sender, ToyFailedToConnectEventArgs e)
		{
			if(ToyFailedToConnect != null)
			{
				ToyFailedToConnect(this, new ToyAdapterEventArgs(e.Toy));
			}
		}

		public void PutAway(IToy toy)
		{
			if(_toyBox != null)
			{
				_toyBox.PutAway(toy, false);
			}
		}

		public void StopLookingForToys()
		{
			if(_toyBox != null)
			{
				_toyBox.StopLookingForToys();
			}
		}

		public bool ConnectByName(string toyName)
		{
			if(_toyBox == null) 
			{
				return false;
			}
			return _toyBox.ConnectByName(toyName);
		}

		public void LookForToys(string filter)
		{
			if(_toyBox != null)
			{
				// The first discovery that passes this name-prefix filter stops the scan and
				// raises Connecting, with no signal check.
				NamePrefixToyFilter nameFilter = new NamePrefixToyFilter(filter);
				_toyBox.SetFilter(nameFilter);
				_toyBox.LookForToys(ToyDiscoveredWithFilter, 0f);
			}
		}

		public void LookForToys(AbstractToyConnectionStrategy strategy)
		{
			if(_toyBox != null)
			{
				_activeStrategy = strategy;

				NamePrefixToyFilter nameFilter = new NamePrefixToyFilter(_activeStrategy.NameFilter);
				_toyBox.SetFilter(nameFilter);
				// The strategy is reset before the scan starts, so its state is fresh when the
				// first ToyDiscovered call arrives.
				strategy.OnStartedLookingForToys(this);
				_toyBox.LookForToys(ToyDiscovered, 0f);
			}
		}

		/// <summary>
		/// ToyBox holds references to these handlers, so until this runs they keep this adapter
		/// reachable and keep firing.
		/// </summary>
		public void Cleanup()
		{
			if(_toyBox != null)
			{
				_toyBox.ToyReady -= _toyBox_ToyReady;
				_toyBox.ToyPutAway -= _toyBox_ToyPutAway;
				_toyBox.ToyCorrupt -= _toyBox_ToyCorrupt;
				_toyBox.ToyFailedToConnect -= _toyBox_ToyFailedToConnect;
			}
		}

		private bool ToyDiscoveredWithFilter(string name, sbyte rssi)
		{
			StopLookingForToys();
			Connecting.Raise(this, new StringEventArgs(name));
			return true;
		}

		private bool ToyDiscovered(string name, sbyte rssi)
		{
			// Returning true stops the scan and raises Connecting for this name; returning false
			// leaves the scan running for more reports.
			if(_activeStrategy.IsToyConnectionAllowed(name, rssi) == true)
			{
				StopLookingForToys();
				Connecting.Raise(this, new StringEventArgs(name));
				return true;
			}
			return false;
		}
	}
}
