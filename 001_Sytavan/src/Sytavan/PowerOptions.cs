/*
 * Bit flags for power settings; None is zero, and the others combine by bitwise OR.
 */
using System;

namespace Sytavan
{
	[Flags]
	public enum PowerOptions
	{
		None = 0x00000000,
		SleepWhileCharging = 0x00000001,
		DoubleTapToWake = 0x00000002
	}

}
