/*
 * Event data for a racer and its finishing position; only the position can be changed after
 * construction.
 */
using Cars.Racing.Racer;
using System;

namespace Cars.Racing
{
    public class RacerFinishedEventArgs : EventArgs
    {
		public RacerFinishedEventArgs(AbstractRacer racer, int position)
		{
			Racer = racer;
			Position = position;
		}

		public AbstractRacer Racer { get; }
		public int Position { get; set; }
    }
}
