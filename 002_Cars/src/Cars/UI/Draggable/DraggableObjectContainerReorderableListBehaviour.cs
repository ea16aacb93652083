/*
 * Keeps a position-sorted, reorderable list of draggable UI objects inside a drop area. Items
 * arrive from another container, whose drag events are watched, or come back after being dragged
 * out of this list. When a drag starts, the item leaves the list. When the drag ends, the item is
 * put back in position order, or destroyed if it was dropped outside the area or into a full list.
 * While a drag is over the area, a scaled-down copy (the ghost) holds the slot the item would
 * take. The ghost sits in _draggableObjects, so sorting and the capacity check both count it.
 * Handlers are registered per item and are detached before any item is destroyed here.
 */
using System;
using System.Linq;
using ModulePresentationV2;
using UnityEngine;

namespace Cars.UI.Draggable
{
    public class DraggableObjectContainerReorderableListBehaviour : AbstractDraggableObjectContainerBehaviour
    {
        /// <summary>
        /// Private backing delegates. The override and public events below only forward add and
        /// remove to them, so the class raises everything through these fields.
        /// </summary>
        private event EventHandler<AbstractDraggableObjectEventArgs> _dragStarted, _dragging, _dragEnded, _objectAdded, _objectRemoved;

        public override event EventHandler<AbstractDraggableObjectEventArgs> ContentDragStarted
        {
            add { _dragStarted += value; }
            remove { _dragStarted -= value; }
        }
        public override event EventHandler<AbstractDraggableObjectEventArgs> ContentDragging
        {
            add { _dragging += value; }
            remove { _dragging -= value; }
        }
        public override event EventHandler<AbstractDraggableObjectEventArgs> ContentDragEnded
        {
            add { _dragEnded += value; }
            remove { _dragEnded -= value; }
        }

        public event EventHandler<AbstractDraggableObjectEventArgs> ObjectAdded
        {
            add { _objectAdded += value; }
            remove { _objectAdded -= value; }
        }

        public event EventHandler<AbstractDraggableObjectEventArgs> ObjectRemoved
        {
            add { _objectRemoved += value; }
            remove { _objectRemoved -= value; }
        }

        public event EventHandler<EventArgs> ClearListRequested;

        [SerializeField]
        private int _maxObjectCount;
        [SerializeField]
        private ContentLayout _layout;
        [SerializeField]
        private RectTransform _contentRect, _droppableRectArea;
        [SerializeField]
        private Canvas _canvas;
        [SerializeField]
        private AbstractDraggableObjectContainerBehaviour _contentContainer;
        [SerializeField]
        private AbstractMonitorBehaviour _clearListButton;

        /// <summary>
        /// The preview copy shown during a drag, or null. There is at most one, because
        /// MakeGhostedDraggable only creates it while this is null.
        /// </summary>
        private AbstractDraggableObjectBehaviour _ghostedDraggable;

        protected void Awake()
        {
            // Drags that begin in the other container are watched so they can be previewed and
            // received by this list.
            _contentContainer.ContentDragEnded += new EventHandler<AbstractDraggableObjectEventArgs>(ContentContainer_ContentDragEnded);
            _contentContainer.ContentDragging += new EventHandler<AbstractDraggableObjectEventArgs>(ContentContainer_ContentDragging);

            for (int i = 0; i < _draggableObjects.Count; i++)
            {
                // Items already in the list before play get the same per-item handlers as items
                // added later.
                RegisterEventHandlers(_draggableObjects[i]);
            }

            if (_clearListButton != null)
            {
                _clearListButton.Reported += new EventHandler<EventArgs>(ClearListButton_Reported);
            }
        }

        private void ContentContainer_ContentDragging(object sender, AbstractDraggableObjectEventArgs e)
        {
            MakeGhostedDraggable(e);
            SortOnDrag(e);
        }

        private void ContentContainer_ContentDragEnded(object sender, AbstractDraggableObjectEventArgs e)
        {
            // The ghost is removed first because it is an entry in _draggableObjects. Otherwise it
            // would count toward IsFull and could block the real drop.
            RemoveGhost();

            if (!IsFull())
            {
                AddObjectIfInBounds(e.DraggableObject);
            }
        }

        private void Handle_DragStarted(object sender, AbstractDraggableObjectEventArgs e)
        {
            // Picking an item up takes it out of the list and reparents it to its DraggableSpace.
            // While it is being dragged, it no longer counts toward capacity.
            RemoveDraggableObject(e.DraggableObject);
            _dragStarted.Raise(this, e);
        }

        private void Handle_Dragging(object sender, AbstractDraggableObjectEventArgs e)
        {
            _dragging.Raise(this, e);
            MakeGhostedDraggable(e);
            SortOnDrag(e);
        }

        private void Handle_DragEnded(object sender, AbstractDraggableObjectEventArgs e)
        {
            // The ghost goes before the capacity check, for the same reason as in
            // ContentContainer_ContentDragEnded.
            RemoveGhost();

            if (ObjectInBounds(e.DraggableObject) && !IsFull())
            {
                e.DraggableObject.ContentContainer = _contentRect.gameObject;
                AddDraggableObject(e.DraggableObject);
            }
            else
            {
                // If the item is dropped outside the area or into a full list, it is discarded,
                // and the early return means ContentDragEnded is not raised for it.
                UnregisterEventHandlers(e.DraggableObject);
                Destroy(e.DraggableObject.gameObject);
                return;
            }

            _dragEnded.Raise(this, e);
        }

        public void AppBackgroundDestroyDraggable(AbstractDraggableObjectBehaviour draggable)
        {
            // Drops any ghost and detaches handlers before destroying the given item. It does not
            // remove that item from _draggableObjects.
            RemoveGhost();
            UnregisterEventHandlers(draggable);
            Destroy(draggable.gameObject);
        }

        private void MakeGhostedDraggable(AbstractDraggableObjectEventArgs e)
        {
            // The ghost is created once, when the dragged item first enters the area and there is
            // room. Leaving the area removes it, so moving back in creates a new one.
            if (ObjectInBounds(e.DraggableObject) && !IsFull() && _ghostedDraggable == null)
            {
                _ghostedDraggable = Instantiate(e.DraggableObject);
                e.DraggableObject.CopyValues(_ghostedDraggable);
                _ghostedDraggable.ContentContainer = gameObject;
                _ghostedDraggable.RectTransform.SetParent(_contentRect);
                _draggableObjects.Add(_ghostedDraggable);
                // The smaller scale and the animator's ghost bool mark the copy visually. The
                // clone must carry an Animator component.
                _ghostedDraggable.GetComponent<RectTransform>().localScale = new Vector3(.95f, .95f, .95f);
                _ghostedDraggable.GetComponent<Animator>().SetBool("ghost", true);
                SortObjects();
                _ghostedDraggable.RectTransform.SetSiblingIndex(_draggableObjects.IndexOf(e.DraggableObject));
            }
            else if (!ObjectInBounds(e.DraggableObject) &&
                    _ghostedDraggable != null)
            {
                RemoveGhost();
            }
        }

        private void RemoveGhost()
        {
            if (_ghostedDraggable != null)
            {
                _draggableObjects.RemoveAt(_draggableObjects.IndexOf(_ghostedDraggable));
                Destroy(_ghostedDraggable.gameObject);
                _ghostedDraggable = null;
            }
        }

        private void SortOnDrag(AbstractDraggableObjectEventArgs e)
        {
            if (_ghostedDraggable != null)
            {
                // The dragged item temporarily takes the ghost's slot so sorting uses the item's
                // live position, then the ghost is swapped back into wherever the item landed.
                // Example, horizontal: [A x=0, ghost, B x=200] with the item at x=250 sorts to [A,
                // B, item], which becomes [A, B, ghost].
                _draggableObjects[_draggableObjects.IndexOf(_ghostedDraggable)] = e.DraggableObject;
                SortObjects();
                _draggableObjects[_draggableObjects.IndexOf(e.DraggableObject)] = _ghostedDraggable;
                // Sibling order drives the visual layout, so every entry's index is rewritten to
                // match its list position.
                SetSiblingIndeces();
            }
        }

        private void AddObjectIfInBounds(AbstractDraggableObjectBehaviour obj)
        {
            if (ObjectInBounds(obj))
            {
                AddDraggableObject(obj);
            }
        }

        /// <summary>
        /// Does no bounds or capacity check; callers do that. Resorting places the new item by its
        /// current position. Registering handlers lets it be dragged out again later.
        /// </summary>
        public void AddDraggableObject(AbstractDraggableObjectBehaviour obj)
        {
            obj.ContentContainer = gameObject;
            obj.RectTransform.SetParent(_contentRect);
            _draggableObjects.Add(obj);
            SortObjects();
            obj.RectTransform.SetSiblingIndex(_draggableObjects.IndexOf(obj));
            RegisterEventHandlers(obj);
            _objectAdded.Raise(this, new AbstractDraggableObjectEventArgs(obj));
        }

        private void SortObjects()
        {
            // A horizontal list is ordered left to right by x, and any other layout top to bottom
            // by descending y. The sort builds a new list that replaces _draggableObjects.
            if (_layout == ContentLayout.Horizontal)
            {
                _draggableObjects = _draggableObjects.OrderBy((arg) => { return arg.RectTransform.position.x; }).ToList();
            }
            else
            {
                _draggableObjects = _draggableObjects.OrderByDescending((arg) => { return arg.RectTransform.position.y; }).ToList();
            }
        }

        private void SetSiblingIndeces()
        {
            for (int i = 0; i < _draggableObjects.Count; i++)
            {
                _draggableObjects[i].GetComponent<RectTransform>().SetSiblingIndex(i);
            }
        }

        private void RemoveDraggableObject(AbstractDraggableObjectBehaviour obj)
        {
            // Objects not in the list are ignored, so ObjectRemoved is not raised for them.
            if (_draggableObjects.IndexOf(obj) != -1)
            {
                _draggableObjects.RemoveAt(_draggableObjects.IndexOf(obj));
                obj.RectTransform.SetParent(obj.DraggableSpace.transform);
                _objectRemoved.Raise(this, new AbstractDraggableObjectEventArgs(obj));
            }
        }

        private void RegisterEventHandlers(AbstractDraggableObjectBehaviour obj)
        {
            // Unsubscribing first keeps a re-added item from getting each handler twice. Removing
            // a delegate that is not subscribed does nothing.
            UnregisterEventHandlers(obj);
            obj.DragStarted += new EventHandler<AbstractDraggableObjectEventArgs>(Handle_DragStarted);
            obj.DragEnded += new EventHandler<AbstractDraggableObjectEventArgs>(Handle_DragEnded);
            obj.Dragging += new EventHandler<AbstractDraggableObjectEventArgs>(Handle_Dragging);
        }

        private void UnregisterEventHandlers(AbstractDraggableObjectBehaviour obj)
        {
            if (obj != null)
            {
                obj.DragStarted -= new EventHandler<AbstractDraggableObjectEventArgs>(Handle_DragStarted);
                obj.Dragging -= new EventHandler<AbstractDraggableObjectEventArgs>(Handle_Dragging);
                obj.DragEnded -= new EventHandler<AbstractDraggableObjectEventArgs>(Handle_DragEnded);
            }
        }

        private bool ObjectInBounds(AbstractDraggableObjectBehaviour obj)
        {
            // Converts the item's world position to screen space through the canvas camera, then
            // into the drop area's local space, where its rect is expressed.
            return _droppableRectArea.rect.Contains(GetPositionInDroppableRect(obj.transform.position));
        }

        private bool IsFull()
        {
            // Example: with _maxObjectCount 3, three entries mean full, and a ghost counts as one
            // of them.
            return (_maxObjectCount > 0 && _draggableObjects.Count >= _maxObjectCount);
        }

        private Vector3 GetPositionInDroppableRect(Vector3 point)
        {
            Vector2 localPosition;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                _droppableRectArea,
                _canvas.worldCamera.WorldToScreenPoint(point),
                _canvas.worldCamera,
                out localPosition);
            // The Vector2 widens to a Vector3 with z set to 0; Rect.Contains reads only x and y.
            return localPosition;
        }

        private void ClearListButton_Reported(object sender, EventArgs e)
        {
            // Listeners are told before any items are destroyed.
            ClearListRequested.Raise();
            ClearScript();
        }

        public void ClearScript()
        {
            if (_draggableObjects != null && _draggableObjects.Count > 0)
            {
                // Always takes the first entry, so no element is skipped as the list shrinks.
                // ObjectRemoved fires before Destroy, which Unity defers to the end of the frame.
                while (_draggableObjects.Count > 0)
                {
                    AbstractDraggableObjectBehaviour obj = _draggableObjects[0];
                    UnregisterEventHandlers(obj);
                    _draggableObjects.RemoveAt(_draggableObjects.IndexOf(obj));
                    _objectRemoved.Raise(this, new AbstractDraggableObjectEventArgs(obj));
                    Destroy(obj.gameObject);
                }
            }
        }

        private void OnDestroy()
        {
            // Both references are null-checked because the clear button is optional and either
            // object may already be destroyed.
            if (this._contentContainer != null)
            {
                this._contentContainer.ContentDragEnded -= new EventHandler<AbstractDraggableObjectEventArgs>(this.ContentContainer_ContentDragEnded);
                this._contentContainer.ContentDragging -= new EventHandler<AbstractDraggableObjectEventArgs>(this.ContentContainer_ContentDragging);
            }

            if (this._clearListButton != null)
            {
                this._clearListButton.Reported -= new EventHandler<EventArgs>(ClearListButton_Reported);
            }
        }

    }
}
