/*
 * Raises one-shot notifications on a timer. UpdateEvents adds each frame's delta to a running time
 * and fires the event once for each entry whose FireAfterSeconds has passed, then sets that
 * entry's HasFired so it is not sent again.
 */
using System;

namespace Cars.WatchWithMe
{
    public class PopupNotificationEventProvider : IPopupNotificationEventProvider
    {
        public event EventHandler<NotificationSentEventArgs> NotificationDataUpdated;

        private PopupEventData[] _popupEventData;

        /// <summary>
        /// Starts at zero and is never reset, so time counts from the first UpdateEvents call.
        /// </summary>
        private float _currentTime;

        /// <summary>
        /// Returns 0 when no data has been set.
        /// </summary>
        public int Count
        {
            get
            {
                if (_popupEventData != null)
                {
                    return _popupEventData.Length;
                }

                return 0;
            }
        }

        public PopupNotificationEventProvider()
        {
            _currentTime = 0.0f;
        }

        public void SetPopupEventData(PopupEventData[] eventData)
        {
            _popupEventData = eventData;
        }

        public void UpdateEvents(float deltaTime)
        {
            // Time advances even before data is set, so entries set later that are already due
            // fire on the next update.
            _currentTime += deltaTime;

            if (_popupEventData != null)
            {
                for (int i = 0; i < _popupEventData.Length; ++i)
                {
                    PopupEventData eventData = _popupEventData[i];

                    // Entries are checked in array order. Example: FireAfterSeconds 2 with deltas
                    // of 1.5 and then 0.6 fires on the second call, at a total of 2.1. HasFired is
                    // stored on the PopupEventData objects themselves, so it persists across
                    // calls.
                    if (_currentTime >= eventData.FireAfterSeconds && !eventData.HasFired)
                    {
                        SendNotificationDataUpdatedEvent(eventData.EventData);
                        eventData.HasFired = true;
                    }
                }
            }
        }

        private void SendNotificationDataUpdatedEvent(EventData eventData)
        {
            // The null check skips the send when there are no subscribers; the entry is still
            // marked as fired.
            if (NotificationDataUpdated != null)
            {
                NotificationDataUpdated(this, new NotificationSentEventArgs() { EventData = eventData });
            }
        }
    }
}
