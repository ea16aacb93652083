using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;


namespace Cars.UI.Draggable
{


    /// <summary>
    /// Base for containers that hold draggables and report drags of their content.
    /// </summary>
    public abstract class AbstractDraggableObjectContainerBehaviour : MonoBehaviour
    {

        #region Events

        /// <summary>
        /// Event notifying subscribers when an object in the content container started dragging.
        /// </summary>
        public abstract event EventHandler<AbstractDraggableObjectEventArgs> ContentDragStarted;

        /// <summary>
        /// Event notifying subscribers when an object in the content container is dragging.
        /// </summary>
        public abstract event EventHandler<AbstractDraggableObjectEventArgs> ContentDragging;

        /// <summary>
        /// Event notifying subscribers when an object in the content container was dropped.
        /// </summary>
        public abstract event EventHandler<AbstractDraggableObjectEventArgs> ContentDragEnded;

        #endregion


        #region Serialized variables

        [SerializeField]
        protected List<AbstractDraggableObjectBehaviour> _draggableObjects =
            new List<AbstractDraggableObjectBehaviour>();

        #endregion


        #region Properties

        public List<AbstractDraggableObjectBehaviour> DraggableObjects
        {
            get { return _draggableObjects; }
        }

        #endregion


        #region Methods.Public

        public int ObjectIndex(AbstractDraggableObjectBehaviour obj)
        {
            return _draggableObjects.IndexOf(obj);
        }

        /// <summary>
        /// Index -1 appends. Index 0 or more replaces the entry at that slot and throws if the
        /// index is past the end, so that slot must already exist.
        /// </summary>
        public virtual void AddObject(AbstractDraggableObjectBehaviour obj, int index = -1)
        {
            if (index >= 0)
            {
                _draggableObjects[index] = obj;
            }
            else
            {
                _draggableObjects.Add(obj);
            }

            // Reparents in both cases, so a replacement ends up under this container even though
            // the copy set a parent earlier.
            obj.RectTransform.SetParent(this.transform);
        }

        /// <summary>
        /// Destroys every held object before emptying the list. Destroy takes effect at the end of
        /// the frame.
        /// </summary>
        public void Clear()
        {
            foreach (AbstractDraggableObjectBehaviour obj in _draggableObjects)
            {
                Destroy(obj.gameObject);
            }

            _draggableObjects.Clear();
        }

        #endregion
    }
}
