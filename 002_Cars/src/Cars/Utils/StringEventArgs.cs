/*
 * Event data carrying one string, exposed as String and fixed when constructed.
 */
using System;

namespace Cars.Utils
{
	public class StringEventArgs : EventArgs
	{
		public StringEventArgs(string value)
		{
			String = value;
		}

		public string String { get; private set; }
	}
}
