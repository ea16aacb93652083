/*
 * Event data carrying one ushort, exposed as USHORT and fixed when constructed.
 */
using System;

namespace Cars.Utils
{
	public class UShortEventArgs : EventArgs
	{
		public UShortEventArgs(ushort value)
		{
			USHORT = value;
		}

		public ushort USHORT { get; private set; }
	}
}
