/*
 * Event argument types for draggable UI objects: the base type carries the object that raised the
 * event, and the derived type adds pointer event data.
 */
using System;
using UnityEngine.EventSystems;


namespace Cars.UI.Draggable
{


    public class AbstractDraggableObjectEventArgs : EventArgs
    {

        #region Properties

        public AbstractDraggableObjectBehaviour DraggableObject { get; set; }

        #endregion


        #region Constructors

        public AbstractDraggableObjectEventArgs(AbstractDraggableObjectBehaviour obj)
        {
            DraggableObject = obj;
        }

        #endregion
    }



    /// <summary>
    /// Adds the PointerEventData that goes with the draggable object.
    /// </summary>
    public class TransferControlEventArgs : AbstractDraggableObjectEventArgs
    {

        #region Properties

        public PointerEventData EventData { get; set; }

        #endregion


        #region Constructors

        public TransferControlEventArgs(AbstractDraggableObjectBehaviour obj, PointerEventData eventData) : base(obj)
        {
            EventData = eventData;
        }

        #endregion
    }
}
