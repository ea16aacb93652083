/*
 * Wraps one inner toy box adapter as a scene-wide singleton. The singleton forwards every call to
 * that adapter and re-raises its five events with itself as sender, so listeners can subscribe to
 * one long-lived object. Awake creates the inner adapter and attaches the relay handlers, so calls
 * made before Awake would reach a null field. Cleanup detaches those handlers and cleans up the
 * inner adapter, and OnDestroy runs it before the base teardown.
 */
using System;
using Cars.Connection.Strategies;
using Cars.Utils;
using Sytavan;
using UnityEngine;

namespace Cars.Connection
{
    public class ToyBoxAdapterSingleton : SingletonBehaviour<ToyBoxAdapterSingleton>, IToyBoxAdapter
    {
        /// <summary>
        /// Builds the inner adapter and hooks each of its events to a relay handler that re-raises
        /// the matching public event.
        /// </summary>
        public void Awake()
        {
            _toyBoxAdapter = new ToyBoxAdapter();
            _toyBoxAdapter.Connecting += _toyBoxAdapter_Connecting;
            _toyBoxAdapter.ToyReady += _toyBoxAdapter_ToyReady;
            _toyBoxAdapter.ToyPutAway += _toyBoxAdapter_ToyPutAway;
            _toyBoxAdapter.ToyCorrupt += _toyBoxAdapter_ToyCorrupt;
            _toyBoxAdapter.ToyFailedToConnect += _toyBoxAdapter_ToyFailedToConnect;
        }

        /// <summary>
        /// Public so callers can tear down early; detaching again later from OnDestroy is harmless,
        /// because removing a handler that is not attached does nothing in C#.
        /// </summary>
        public void Cleanup()
        {
            if (_toyBoxAdapter != null)
            {
                _toyBoxAdapter.Connecting -= _toyBoxAdapter_Connecting;
                _toyBoxAdapter.ToyReady -= _toyBoxAdapter_ToyReady;
                _toyBoxAdapter.ToyPutAway -= _toyBoxAdapter_ToyPutAway;
                _toyBoxAdapter.ToyCorrupt -= _toyBoxAdapter_ToyCorrupt;
                _toyBoxAdapter.ToyFailedToConnect -= _toyBoxAdapter_ToyFailedToConnect;
                _toyBoxAdapter.Cleanup();
            }
        }

        /// <summary>
        /// Cleanup runs before the base singleton teardown, so the inner adapter is released while
        /// this instance is still registered.
        /// </summary>
        protected override void OnDestroy()
        {
            Cleanup();
            base.OnDestroy();
        }

        public bool ConnectByName(string toyName)
        {
            return _toyBoxAdapter.ConnectByName(toyName);
        }

        /// <summary>
        /// A search already in progress is stopped first, so a new filter replaces the old search
        /// instead of running beside it.
        /// </summary>
        public void LookForToys(string filter)
        {
            _toyBoxAdapter.StopLookingForToys();
            _toyBoxAdapter.LookForToys(filter);
        }

        /// <summary>
        /// Same stop-then-start order as the filter overload, but the search is driven by a
        /// connection strategy.
        /// </summary>
        public void LookForToys(AbstractToyConnectionStrategy strategy)
        {
            _toyBoxAdapter.StopLookingForToys();
            _toyBoxAdapter.LookForToys(strategy);
        }

        public void PutAway(IToy toy)
        {
            _toyBoxAdapter.PutAway(toy);
        }

        public void StopLookingForToys()
        {
            _toyBoxAdapter.StopLookingForToys();
        }

        /// <summary>
        /// These are public mirrors of the inner adapter's events; the relay handlers below raise
        /// them with this object as sender instead of the inner adapter.
        /// </summary>
        public event EventHandler<StringEventArgs> Connecting;
        public event EventHandler<ToyAdapterEventArgs> ToyReady;
        public event EventHandler<ToyPutAwayAdapterEventArgs> ToyPutAway;
        public event EventHandler<ToyAdapterEventArgs> ToyCorrupt;
        public event EventHandler<ToyAdapterEventArgs> ToyFailedToConnect;

        /// <summary>
        /// Read straight from the inner adapter; this class keeps no copy of its own.
        /// </summary>
        public string LastConnectedToyName
        {
            get { return _toyBoxAdapter.LastConnectedToyName; }
        }


        /// <summary>
        /// The event args pass through unchanged; only the sender is replaced.
        /// </summary>
        private void _toyBoxAdapter_Connecting(object sender, StringEventArgs e)
        {
            Connecting.Raise(this, e);
        }

        private void _toyBoxAdapter_ToyFailedToConnect(object sender, ToyAdapterEventArgs e)
        {
            ToyFailedToConnect.Raise(this, e);
        }

        private void _toyBoxAdapter_ToyReady(object sender, ToyAdapterEventArgs e)
        {
            ToyReady.Raise(this, e);
        }

        private void _toyBoxAdapter_ToyPutAway(object sender, ToyPutAwayAdapterEventArgs e)
        {
            ToyPutAway.Raise(this, e);
        }

        private void _toyBoxAdapter_ToyCorrupt(object sender, ToyAdapterEventArgs e)
        {
            ToyCorrupt.Raise(this, e);
        }

        /// <summary>
        /// Created in Awake and never replaced, so every call and event goes through this one
        /// instance.
        /// </summary>
        private IToyBoxAdapter _toyBoxAdapter;
    }
}
