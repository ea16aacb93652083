/*
 * Notification provider that is given popup event data and advanced by a float deltaTime on each
 * update.
 */
namespace Cars.WatchWithMe
{
    public interface IPopupNotificationEventProvider : INotificationEventProvider
    {
        int Count { get; }

        void SetPopupEventData(PopupEventData[] eventData);

        void UpdateEvents(float deltaTime);
    }
}
