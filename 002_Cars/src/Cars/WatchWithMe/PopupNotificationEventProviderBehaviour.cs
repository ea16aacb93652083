/*
 * Connects inspector-set popup entries to the timer provider: Awake creates the provider,
 * subscribes to it and hands it the entries, Update advances it by each frame's delta, and each
 * notification it raises is passed on through the base class's event.
 */
using System;

using UnityEngine;

namespace Cars.WatchWithMe
{
    [Serializable]
    public class PopupEventData
    {
        public EventData EventData;
        public float FireAfterSeconds;
        /// <summary>
        /// This is a property, not a field, so Unity does not serialize it and it starts false each
        /// time the object loads.
        /// </summary>
        public bool HasFired { get; set; }

        public PopupEventData()
        {
            HasFired = false;
        }
    }

    public class PopupNotificationEventProviderBehaviour : AbstractNotificationEventProviderBehaviour
    {
        [SerializeField]
        private PopupEventData[] _popupEventData;

        private IPopupNotificationEventProvider _notificationEventProvider;

        void Awake()
        {
            _notificationEventProvider = new PopupNotificationEventProvider();
            // The subscription is made before any Update can fire an entry.
            _notificationEventProvider.NotificationDataUpdated += NotificationEventProvider_NotificationDataUpdated;

            // Verity that the event data is set.
            if (_popupEventData.Length > 0)
            {
                _notificationEventProvider.SetPopupEventData(_popupEventData);
            }
        }

        private void NotificationEventProvider_NotificationDataUpdated(object sender, NotificationSentEventArgs e)
        {
            // Passes the provider's arguments unchanged to the base class's event.
            SendNotificationDataUpdatedEvent(e);
        }

        void Update()
        {
            // The popup timing follows frame time, starting from the first Update.
            _notificationEventProvider.UpdateEvents(Time.deltaTime);
        }

        void OnDestroy()
        {
            // Removes the handler so the provider no longer refers to this component.
            if (_notificationEventProvider != null)
            {
                _notificationEventProvider.NotificationDataUpdated -= NotificationEventProvider_NotificationDataUpdated;
            }
        }
    }
}
