/*
 * When an object in the watched container starts dragging, creates a copy from that object's
 * prefab and puts it in the dragged object's place, so the container keeps an item in that slot
 * while the original is carried away. DraggableCreated is raised with the copy before it is added.
 */
using System;
using UnityEngine;
using Cars.UI.Draggable;
using Cars.Studio;


namespace Cars.UI.Draggable
{

    public class ContainerDraggableBackfillBehaviour : MonoBehaviour
    {

        #region Events 

        public event EventHandler<DraggableCreatedEventArgs> DraggableCreated;

        #endregion

        #region Serialized variables

        [SerializeField]
        private AbstractDraggableObjectContainerBehaviour _draggableContentContainer;

        #endregion


        #region Monobehaviour

        void Awake()
        {
            _draggableContentContainer.ContentDragStarted += _contentBehaviour_ContentDragStarted;
        }


        #endregion


        #region Methods.Private

        private void _contentBehaviour_ContentDragStarted(object sender, AbstractDraggableObjectEventArgs e)
        {
            // Create an instance of the prefab to put in the control container
            AbstractDraggableObjectBehaviour newObj = Instantiate(e.DraggableObject.Prefab as AbstractDraggableObjectBehaviour);
            newObj = e.DraggableObject.CopyValues(newObj);

            // The as cast gives a null Draggable when the copy is not a
            // DraggableAnimationEventBehaviour.
            DraggableCreated.Raise(this, new DraggableCreatedEventArgs() { Draggable = newObj as DraggableAnimationEventBehaviour });

            // AddObject overwrites the dragged object's list entry with the copy, or appends it
            // when the index is -1.
            int index = _draggableContentContainer.ObjectIndex(e.DraggableObject);
            _draggableContentContainer.AddObject(newObj, index);
        }

        #endregion

    }
}
