/*
 * Turns pointer callbacks forwarded by a passthrough component into drag events for a UI element
 * on a canvas. Start subscribes to the passthrough. When dragging is allowed, a press raises
 * PointerDown and DragStarted, moves the element under the draggable space, snaps it to the mouse
 * and marks it grabbed. Drag callbacks move it and raise Dragging only while grabbed, and a
 * release raises DragEnded followed by GrabCanceled. CopyValues lets another instance take over
 * the element's place in its parent.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;


namespace Cars.UI.Draggable
{


    public abstract class AbstractDraggableObjectBehaviour : MonoBehaviour
    {

        #region Events

        /// <summary>
        /// Event notifying subscribers when this draggable object is pressed.
        /// </summary>
        public event EventHandler<AbstractDraggableObjectEventArgs> DragStarted;

        /// <summary>
        /// Event notifying subscribers when this draggable object is actively being dragged.
        /// </summary>
        public event EventHandler<AbstractDraggableObjectEventArgs> Dragging;

        /// <summary>
        /// Event notifying subscribers when this draggable object was dropped. 
        /// </summary>
        public event EventHandler<AbstractDraggableObjectEventArgs> DragEnded;

        /// <summary>
        /// Event notifying subscribers when this draggable object was pressed.
        /// </summary>
        public event EventHandler<AbstractDraggableObjectEventArgs> PointerDown;

        /// <summary>
        /// Event notifying subscribers when the grab of this draggable object is canceled.
        /// </summary>
        public event EventHandler<AbstractDraggableObjectEventArgs> GrabCanceled;

        #endregion


        #region Serialized variables

        /// <summary>
        /// Source of the pointer down, up and drag callbacks; it must be assigned before Start
        /// runs, because Start subscribes to it.
        /// </summary>
        [SerializeField]
        private DraggablePassthroughBehaviour _draggablePassthrough;

        [SerializeField]
        protected UnityEngine.Canvas _canvas;

        [SerializeField]
        protected RectTransform _rectTransform;

        public GameObject _draggableSpace;

        [SerializeField]
        protected bool _draggingAllowed;

        [SerializeField]
        private AbstractDraggableObjectBehaviour _prefab;

        public GameObject _contentContainer;

        #endregion


        #region Protected Variables

        /// <summary>
        /// Set by a press while dragging is allowed and cleared on release, so drag and release
        /// callbacks are ignored unless a grab began on this element.
        /// </summary>
        protected bool _isGrabbed;

        #endregion


        #region Properties

        public bool DraggingAllowed
        {
            get { return _draggingAllowed; }
            set { _draggingAllowed = value; }
        }

        public Canvas Canvas
        {
            get { return _canvas; }
            set { _canvas = value; }
        }

        public GameObject DraggableSpace
        {
            get { return _draggableSpace; }
            set { _draggableSpace = value; }
        }

        public RectTransform RectTransform
        {
            get { return _rectTransform; }
            set { _rectTransform = value; }
        }

        public GameObject ContentContainer
        {
            get { return _contentContainer; }
            set { _contentContainer = value; }
        }

        public AbstractDraggableObjectBehaviour Prefab
        {
            get { return _prefab; }
            set { _prefab = value; }
        }

        #endregion


        #region Methods.Unity

        void Start()
        {
            _draggablePassthrough.PointerDown += DraggablePassthrough_PointerDown;
            _draggablePassthrough.PointerUp += DraggablePassthrough_PointerUp;
            _draggablePassthrough.Dragging += DraggablePassthrough_Dragging;
        }

        #endregion


        #region Methods.Private
        
        private void DraggablePassthrough_PointerDown(object sender, PointerEventDataEventArgs e)
        {
            OnPointerDown(e.EventData);
        }

        private void DraggablePassthrough_PointerUp(object sender, PointerEventDataEventArgs e)
        {
            OnPointerUp(e.EventData);
        }

        private void DraggablePassthrough_Dragging(object sender, PointerEventDataEventArgs e)
        {
            OnDrag(e.EventData);
        }

        /// <summary>
        /// The events are raised before reparenting, so subscribers still see the element under its
        /// original parent; ContainerDraggableBackfillBehaviour relies on this when it copies the
        /// parent and position at drag start.
        /// </summary>
        private void OnPointerDown(PointerEventData eventData)
        {
            if (DraggingAllowed)
            {
                PointerDown.Raise(this, new AbstractDraggableObjectEventArgs(this));

                DragStarted.Raise(this, new AbstractDraggableObjectEventArgs(this));

                // Detaches the element from its original parent and puts it under the draggable
                // space while it follows the pointer.
                RectTransform.SetParent(_draggableSpace.transform);

                RectTransform.position = GetPositionInCanvas();

                _isGrabbed = true;
            }
        }

        /// <summary>
        /// The flag is cleared before any event is raised, so a second release for the same grab
        /// does nothing.
        /// </summary>
        private void OnPointerUp(PointerEventData eventData)
        {
            if (DraggingAllowed && _isGrabbed)
            {
                _isGrabbed = false;

                DragEnded.Raise(this, new AbstractDraggableObjectEventArgs(this));

                // A release ends with GrabCanceled after DragEnded, and it stops every coroutine
                // running on this behaviour.
                CancelGrab();
            }
        }

        private void OnDrag(PointerEventData eventData)
        {
            if (DraggingAllowed && _isGrabbed)
            {
                RectTransform.position = GetPositionInCanvas();

                Dragging.Raise(this, new AbstractDraggableObjectEventArgs(this));
            }
        }

        /// <summary>
        /// Reads Input.mousePosition, not the event data, so the element follows that position. The
        /// screen point is mapped into the canvas's local space through the canvas camera, then
        /// back to world space so it can be assigned to RectTransform.position.
        /// </summary>
        protected Vector3 GetPositionInCanvas()
        {
            Vector2 localPoint;

            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                _canvas.transform as RectTransform, Input.mousePosition, _canvas.worldCamera, out localPoint);

            return _canvas.transform.TransformPoint(localPoint);
        }

        /// <summary>
        /// Puts obj exactly where this element sits: same parent, position, scale, size and sibling
        /// index, sharing this element's content container. Returns obj itself.
        /// </summary>
        public virtual AbstractDraggableObjectBehaviour CopyValues(AbstractDraggableObjectBehaviour obj)
        {
            obj.RectTransform.SetParent(RectTransform.parent);
            obj.RectTransform.position = RectTransform.position;
            obj.RectTransform.localScale = RectTransform.localScale;
            obj.RectTransform.sizeDelta = RectTransform.sizeDelta;
            // This is assigned after position, so the anchored position decides the final
            // placement within the parent.
            obj.RectTransform.anchoredPosition = RectTransform.anchoredPosition;
            // Copying the sibling index puts obj in the same slot among its siblings, which sets
            // its order in the hierarchy and in drawing.
            obj.RectTransform.SetSiblingIndex(RectTransform.GetSiblingIndex());
            obj.ContentContainer = _contentContainer;

            return obj;
        }

        private void CancelGrab()
        {
            GrabCanceled.Raise(this, new AbstractDraggableObjectEventArgs(this));

            StopAllCoroutines();
        }

        #endregion
    }
}
