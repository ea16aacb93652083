/*
 * Event data carrying one uint, exposed as UInt and fixed when constructed.
 */
using System;

namespace Cars.Utils
{
	public class UIntEventArgs : EventArgs
	{
		public UIntEventArgs(uint value)
		{
			UInt = value;
		}

		public uint UInt { get; private set; }
	}
}
