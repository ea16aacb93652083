/*
 * Event arguments naming, by Guid, the timeline event that occurred.
 */
using System;

namespace Cars.WatchWithMe
{
    [Serializable]
    public sealed class TimelineEventHappenedEventArgs : EventArgs
    {
        public Guid Id { get; set; }
    }
}
