/*
 * Event data carrying one int, exposed as Int and fixed when constructed.
 */
using System;

namespace Cars.Utils
{
	public class IntEventArgs : EventArgs
	{
		public IntEventArgs(int value)
		{
			Int = value;
		}

		public int Int { get; private set; }
	}
}
