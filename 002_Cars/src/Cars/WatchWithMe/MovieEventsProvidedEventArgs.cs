/*
 * Event arguments carrying a single EventData value, settable by the raiser.
 */
using System;

namespace Cars.WatchWithMe
{
    public class MovieEventsProvidedEventArgs : EventArgs
    {
        public MovieEventsProvidedEventArgs() { }
        public EventData EventData { get; set; }
    }
}
