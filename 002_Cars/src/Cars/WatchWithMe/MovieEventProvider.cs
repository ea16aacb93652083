/*
 * Chooses a weighted random notification for each timeline event and re-raises it to its own
 * subscribers. The constructor subscribes to the timeline service. Each event's Id looks up a list
 * of candidate entries in a dictionary passed in by the caller. The weights of that list are
 * summed, and a draw walks the list to pick one entry, which is sent through
 * NotificationDataUpdated. The dictionary is kept by reference, so entries the caller adds or
 * clears later are seen on the next event.
 */
using System;
using System.Collections.Generic;
using Cars.Utils;

namespace Cars.WatchWithMe
{
    public class MovieEventProvider : INotificationEventProvider
    {
        public event EventHandler<NotificationSentEventArgs> NotificationDataUpdated;

        /// <summary>
        /// Always overwritten by the constructor, which stores the caller's instance instead of
        /// this empty one.
        /// </summary>
        private Dictionary<Guid, List<EventData>> _movieEventDataList = new Dictionary<Guid, List<EventData>>();
        private ITimelineEventService _timelineEventService;
        private IRandomIntGenerator _randomInt;

        public MovieEventProvider(ITimelineEventService timelineEventService, IRandomIntGenerator randomInt, Dictionary<Guid, List<EventData>> movieEventDataList)
        {
            _movieEventDataList = movieEventDataList;
            _timelineEventService = timelineEventService;
            _randomInt = randomInt;
            _timelineEventService.TimelineEventHappened += TimelineEventService_TimelineEventHappened;
        }

        private void TimelineEventService_TimelineEventHappened(object sender, TimelineEventHappenedEventArgs e)
        {
            // Stays at its default when nobody listens or when the Id has no entry list, and that
            // default is still sent.
            EventData eventData = default(EventData);

            if (NotificationDataUpdated != null)
            {
                eventData = GetMovieEvent(e);
            }

            SendEvent(eventData);
        }

        private EventData GetMovieEvent(TimelineEventHappenedEventArgs e)
        {
            EventData eventData = default(EventData);

            if (_movieEventDataList.ContainsKey(e.Id))
            {
                eventData = GetRandomMovieEvent(_movieEventDataList[e.Id]);
            }

            return eventData;
        }

        private EventData GetRandomMovieEvent(List<EventData> eventDataList)
        {
            int maxRandomValue = 0;
            int randomNumber = 0;
            int randomIndex = 0;

            // A single entry is returned at index 0 without drawing.
            if (eventDataList.Count > 1)
            {
                maxRandomValue = GetMaxRandomValue(eventDataList);
                randomIndex = GetRandomIndex(eventDataList, maxRandomValue, randomNumber);
            }

            return eventDataList[randomIndex];
        }

        private int GetRandomIndex(List<EventData> eventDataList, int maxRandomValue, int randomNumber)
        {
            // Weights are subtracted in order until the draw falls below zero. Example:
            // weights 2 and 3 with a draw of 3 give 1, then -2, so index 1 is picked.
            randomNumber = _randomInt.GetNext(maxRandomValue - 1);

            for (int i = 0; i < maxRandomValue; i++)
            {
                randomNumber -= eventDataList[i].Weight;
                if (randomNumber < 0)
                {
                    return i;
                }
            }

            return 0;
        }

        /// <summary>
        /// Total of all weights: for weights 2 and 3 this is 5, which bounds the draw in
        /// GetRandomIndex.
        /// </summary>
        private int GetMaxRandomValue(List<EventData> eventDataList)
        {
            int maxRandomValue = 0;

            foreach (EventData eventData in eventDataList)
            {
                maxRandomValue += eventData.Weight;
            }

            return maxRandomValue;
        }

        private void SendEvent(EventData eventData)
        {
            NotificationDataUpdated.Raise(this, new NotificationSentEventArgs() { EventData = eventData });
        }
    }
}
