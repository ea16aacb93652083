/*
 * Carries the repair type of a correct repair to RepairMade listeners.
 */
using System;

namespace Cars.PitStopPanic
{
    public class RepairMadeEventArgs : EventArgs
    {
        public RepairType RepairType;
    }
}
