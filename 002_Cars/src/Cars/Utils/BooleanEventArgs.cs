/*
 * Event data carrying one bool, fixed when constructed.
 */
using System;

namespace Cars.Utils
{
	public class BooleanEventArgs : EventArgs
	{
		public BooleanEventArgs(bool value)
		{
			Value = value;
		}

		public bool Value { get; private set; }
	}
}
