/*
 * Source of movie event data, delivered only through the MovieEventDataUpdated event.
 */
using System;

namespace Cars.WatchWithMe
{
    public interface IMovieEventProvider
    {
        event EventHandler<MovieEventsProvidedEventArgs> MovieEventDataUpdated;
    }
}
