/*
 * Raises TimelineEventHappened; IMovieListener extends this interface.
 */
using System;

namespace Cars.WatchWithMe
{
    public interface ITimelineEventService
    {
        event EventHandler<TimelineEventHappenedEventArgs> TimelineEventHappened;
    }
}
