/*
 * Carries the EventData of a sent notification; IsPriority starts as true unless the sender sets
 * it false.
 */
using System;

namespace Cars.WatchWithMe
{
    public class NotificationSentEventArgs : EventArgs
    {
        public NotificationSentEventArgs()
        {
            IsPriority = true;
        }

        public EventData EventData { get; set; }
        public bool IsPriority { get; set; }
    }
}
