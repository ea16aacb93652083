/*
 * Source of notification data, delivered through the NotificationDataUpdated event.
 */
using System;

namespace Cars.WatchWithMe
{
    public interface INotificationEventProvider
    {
        event EventHandler<NotificationSentEventArgs> NotificationDataUpdated;
    }
}
