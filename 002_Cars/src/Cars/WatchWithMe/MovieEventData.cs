/*
 * Holds one timeline entry: its Guid and the events parsed for it, in a list that starts empty.
 */
using System;
using System.Collections.Generic;

namespace Cars.WatchWithMe
{
    public class MovieEventData
    {
        public Guid ID { get; set; }
        private List<Cars.WatchWithMe.EventData> _eventData = new List<Cars.WatchWithMe.EventData>();
        public List<Cars.WatchWithMe.EventData>EventData { get { return _eventData; } set { _eventData = value; } }
    }
}
