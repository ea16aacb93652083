/*
 * Declares how the app drives the toy box. It can search by a name filter or by a strategy,
 * connect by name, stop searching, put a toy away and clean up. Results come back through the
 * events: Connecting carries a string, and the other four events carry the toy.
 */
using System;
using Cars.Connection.Strategies;
using Cars.Utils;
using Sytavan;

namespace Cars.Connection
{
	/// <summary>
	/// Finds, connects and puts away toys, and tells of each step.
	/// </summary>
	public interface IToyBoxAdapter
	{
		string LastConnectedToyName { get; }

		event EventHandler<StringEventArgs> Connecting;
		event EventHandler<ToyPutAwayAdapterEventArgs> ToyPutAway;
		event EventHandler<ToyAdapterEventArgs> ToyReady;
		event EventHandler<ToyAdapterEventArgs> ToyCorrupt;
		event EventHandler<ToyAdapterEventArgs> ToyFailedToConnect;

		void PutAway(IToy toy);

		void StopLookingForToys();

		bool ConnectByName(string toyName);

		void LookForToys(string filter);

		void LookForToys(AbstractToyConnectionStrategy strategy);

		void Cleanup();
	}
}
