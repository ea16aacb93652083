/*
 * Event data naming the toy an adapter event is about. The put-away variant adds an Accidental
 * flag. Both values are set only by the constructors.
 */
using System;
using Sytavan;

namespace Cars.Connection
{
	public class ToyAdapterEventArgs : EventArgs
	{
		public ToyAdapterEventArgs(IToy toy)
		{
			Toy = toy;
		}

		public IToy Toy { get; private set; }
	}

	public class ToyPutAwayAdapterEventArgs : ToyAdapterEventArgs
	{
		public ToyPutAwayAdapterEventArgs(IToy toy, bool accidental) : base(toy)
		{
			Accidental = accidental;
		}

		public bool Accidental { get; private set; }
	}
}
