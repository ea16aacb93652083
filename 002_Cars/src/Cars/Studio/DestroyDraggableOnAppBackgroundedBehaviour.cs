/*
 * Removes a draggable that is mid-drag when the app goes to the background. The item each
 * container reports at drag start is remembered and forgotten again at drag end, so only an item
 * still being dragged is affected. On backgrounding, the container that owns that item destroys
 * it, and dragging is switched back on for all draggables through the multi-drag disabler.
 */
using System;
using Cars.UI.Draggable;
using Cars.Utils;
using UnityEngine;

namespace Cars.Studio
{
    public class DestroyDraggableOnAppBackgroundedBehaviour : MonoBehaviour
    {
        #region Fields

        [SerializeField]
        private DraggableObjectContainerListBehaviour _sourceDraggableContainer;

        [SerializeField]
        private DraggableObjectContainerReorderableListBehaviour _reorderableDraggableContainer;

        [SerializeField]
        private AppBackgroundingMonitorContainer _appBackgroundedContainer;

        [SerializeField]
        private DisableMultipleDragBehaviour _multidragDisabler;

        /// <summary>
        /// Non-null only between a drag start and drag end on the source list.
        /// </summary>
        private AbstractDraggableObjectBehaviour _sourceCurrentDraggable;
        /// <summary>
        /// Non-null only between a drag start and drag end on the reorderable list.
        /// </summary>
        private AbstractDraggableObjectBehaviour _currenReorderabletDraggable;

        #endregion Fields

        #region Unity Callbacks

        private void Awake()
        {
            _sourceDraggableContainer.ContentDragStarted += _sourceDraggableContainer_ContentDragStarted;
            _sourceDraggableContainer.ContentDragEnded += _sourceDraggableContainer_ContentDragEnded;

            _reorderableDraggableContainer.ContentDragStarted += _reorderableDraggableContainer_ContentDragStarted;
            _reorderableDraggableContainer.ContentDragEnded += _reorderableDraggableContainer_ContentDragEnded;
            _appBackgroundedContainer.AppBackgroundedDetected += _appUnBackgroundedContainer_AppBackgroundedDetected;
        }

        #endregion Unity Callbacks

        private void _sourceDraggableContainer_ContentDragStarted(object sender, AbstractDraggableObjectEventArgs e)
        {
            _sourceCurrentDraggable = e.DraggableObject;
        }

        private void _sourceDraggableContainer_ContentDragEnded(object sender, AbstractDraggableObjectEventArgs e)
        {
            _sourceCurrentDraggable = null;
        }

        private void _reorderableDraggableContainer_ContentDragStarted(object sender, AbstractDraggableObjectEventArgs e)
        {
            _currenReorderabletDraggable = e.DraggableObject;
        }

        private void _reorderableDraggableContainer_ContentDragEnded(object sender, AbstractDraggableObjectEventArgs e)
        {
            _currenReorderabletDraggable = null;
        }

        private void _appUnBackgroundedContainer_AppBackgroundedDetected(object sender, EventArgs e)
        {
            // The source list is checked first, so if both references are set only the source item
            // is destroyed.
            if (_sourceCurrentDraggable != null)
            {
                // The reference isn't cleared here; it's cleared only when the container reports
                // the drag's end.
                _sourceDraggableContainer.AppBackgroundDestroyDraggable(_sourceCurrentDraggable);
                // Dragging is re-enabled on every draggable after the interrupted drag is removed.
                _multidragDisabler.SetDraggabilityOnAllDraggables(true);
            }
            else if (_currenReorderabletDraggable != null)
            {
                _reorderableDraggableContainer.AppBackgroundDestroyDraggable(_currenReorderabletDraggable);
                _multidragDisabler.SetDraggabilityOnAllDraggables(true);
            }
        }

        #region IDisposable

        private void OnDestroy()
        {
            // The null checks skip references that are unassigned or already destroyed during
            // teardown.
            if (_sourceDraggableContainer != null)
            {
                _sourceDraggableContainer.ContentDragStarted -= _sourceDraggableContainer_ContentDragStarted;
                _sourceDraggableContainer.ContentDragEnded -= _sourceDraggableContainer_ContentDragEnded;
            }

            if (_reorderableDraggableContainer != null)
            {
                _reorderableDraggableContainer.ContentDragStarted -= _reorderableDraggableContainer_ContentDragStarted;
                _reorderableDraggableContainer.ContentDragEnded -= _reorderableDraggableContainer_ContentDragEnded;
            }

            if (_appBackgroundedContainer != null)
            {
                _appBackgroundedContainer.AppBackgroundedDetected -= _appUnBackgroundedContainer_AppBackgroundedDetected;
            }
        }

        #endregion IDisposable
    }
}
