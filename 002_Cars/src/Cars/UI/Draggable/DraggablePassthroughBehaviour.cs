/*
 * Relays Unity EventSystems pointer down, pointer up and drag callbacks from this GameObject as C#
 * events. Each one wraps the incoming PointerEventData in a PointerEventDataEventArgs and raises
 * it, with this behaviour as the sender.
 */
using System;
using UnityEngine.EventSystems;

namespace Cars.UI.Draggable
{

    public class DraggablePassthroughBehaviour : UnityEngine.MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
    {

        public event EventHandler<PointerEventDataEventArgs> PointerDown, PointerUp, Dragging;

        public void OnPointerDown(PointerEventData eventData)
        {
            PointerDown.Raise(this, new PointerEventDataEventArgs(eventData));
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            PointerUp.Raise(this, new PointerEventDataEventArgs(eventData));
        }

        public void OnDrag(PointerEventData eventData)
        {
            Dragging.Raise(this, new PointerEventDataEventArgs(eventData));
        }

    }

    /// <summary>
    /// Carries the unchanged PointerEventData from the Unity callback to event listeners.
    /// </summary>
    public class PointerEventDataEventArgs : EventArgs
    {
        public PointerEventDataEventArgs(PointerEventData eventData)
        {
            EventData = eventData;
        }

        public PointerEventData EventData { get; set; }

    }

}
