/*
 * Event data carrying one float, fixed when constructed; the battery level events use it.
 */
using System;

namespace Cars.Utils
{
	public class FloatEventArgs : EventArgs
	{
		public FloatEventArgs(float value)
		{
			Value = value;
		}

		public float Value { get; private set; }
	}
}
