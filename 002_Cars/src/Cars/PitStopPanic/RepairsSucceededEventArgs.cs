/*
 * Carries the lane timer value read when every repair succeeded.
 */
using System;

namespace Cars.PitStopPanic
{
    public class RepairsSucceededEventArgs : EventArgs
    {
        public float TimerRemaining { get; set; }
    }
}
