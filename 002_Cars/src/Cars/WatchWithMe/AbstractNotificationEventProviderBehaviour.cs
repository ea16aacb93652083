using System;
using UnityEngine;

namespace Cars.WatchWithMe
{
    /// <summary>
    /// Base of the behaviours that hand on notifications (tips, pop-ups) to the screens and the car.
    /// </summary>
    public abstract class AbstractNotificationEventProviderBehaviour : MonoBehaviour, INotificationEventProvider
    {
        public event EventHandler<NotificationSentEventArgs> NotificationDataUpdated;

        protected void SendNotificationDataUpdatedEvent(NotificationSentEventArgs e)
        {
            NotificationDataUpdated.Raise(this, e);
        }
    }
}
