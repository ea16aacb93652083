/*
 * Exposes the drag events of its items as its own ContentDragStarted, ContentDragging and
 * ContentDragEnded events, with this container as the sender. Items present at Awake are wired
 * there, and later items are wired in AddObject. When a drag ends, the item is unsubscribed, and
 * if it still names this container as its owner it is removed from the list and its game object
 * destroyed.
 */
using Cars.Studio;
using System;
using UnityEngine;

namespace Cars.UI.Draggable
{
    public class DraggableObjectContainerListBehaviour : AbstractDraggableObjectContainerBehaviour
    {
        public override event EventHandler<AbstractDraggableObjectEventArgs> ContentDragStarted;
        public override event EventHandler<AbstractDraggableObjectEventArgs> ContentDragging;
        public override event EventHandler<AbstractDraggableObjectEventArgs> ContentDragEnded;

        protected void Awake()
        {
            for (int i = 0; i < _draggableObjects.Count; i++)
            {
                // Claiming ownership here is what lets the later ContentContainer == gameObject
                // checks decide whether to destroy the item.
                _draggableObjects[i].ContentContainer = gameObject;

                _draggableObjects[i].DragStarted += Handle_DragStarted;
                _draggableObjects[i].Dragging += Handle_Dragging;
                _draggableObjects[i].DragEnded += Handle_DragEnded;
            }
        }

        public override void AddObject(AbstractDraggableObjectBehaviour obj, int index = -1)
        {
            base.AddObject(obj, index);

            obj.DragStarted += Handle_DragStarted;
            obj.Dragging += Handle_Dragging;
            obj.DragEnded += Handle_DragEnded;
        }

        private void Handle_DragStarted(object sender, AbstractDraggableObjectEventArgs e)
        {
            // Listeners receive the container as sender, not the draggable itself.
            ContentDragStarted.Raise(this, e);
        }

        protected void Handle_DragEnded(object sender, AbstractDraggableObjectEventArgs e)
        {
            // The event is raised before the item is unsubscribed and possibly destroyed, so
            // listeners can still read it.
            ContentDragEnded.Raise(this, e);

            e.DraggableObject.DragStarted -= Handle_DragStarted;
            e.DraggableObject.DragEnded -= Handle_DragEnded;
            e.DraggableObject.Dragging -= Handle_Dragging;

            // If another container has taken ownership, only the handlers are detached and the
            // object survives.
            if (e.DraggableObject.ContentContainer == gameObject)
            {
                _draggableObjects.Remove(e.DraggableObject);
                Destroy(e.DraggableObject.gameObject);
            }
        }

        /// <summary>
        /// Does the same cleanup as Handle_DragEnded but raises no ContentDragEnded event.
        /// </summary>
        public void AppBackgroundDestroyDraggable(AbstractDraggableObjectBehaviour draggable)
        {
            draggable.DragStarted -= Handle_DragStarted;
            draggable.DragEnded -= Handle_DragEnded;
            draggable.Dragging -= Handle_Dragging;

            if (draggable.ContentContainer == gameObject)
            {
                _draggableObjects.Remove(draggable);
                Destroy(draggable.gameObject);
            }
        }

        private void Handle_Dragging(object sender, AbstractDraggableObjectEventArgs e)
        {
            ContentDragging.Raise(this, e);
        }
    }
}
