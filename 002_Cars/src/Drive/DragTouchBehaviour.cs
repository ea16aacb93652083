using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Cars.Driving;
using Cars.Utils;

namespace Drive
{
    /// <summary>
    /// Tracks one pointer at a time over a RectTransform and reports its position normalized to the
    /// rectangle's half-size. A press while no pointer is held records the pointer ID and start
    /// point, then raises TouchStarted. Drag callbacks for that pointer update the delta from the
    /// start point, add up the distance moved, fold it into a smoothed velocity and raise
    /// PositionChanged. Releasing that pointer raises TouchEnded with the last delta and clears the
    /// state. Awake throws if the object has no RectTransform, and conversions use the camera from
    /// the camera container.
    /// </summary>
    public class DragTouchBehaviour : MonoBehaviour, IDragHandler, IPointerDownHandler, IPointerUpHandler, IPositionChangedReporter
    {
        #region Variables.Serialized

        [SerializeField]
        private Cars.UI.MainCameraContainerBehaviour _cameraContainer;

        #endregion


        #region Variables.Private/Protected

        // Drag Touch
        private bool _pressed;
        /// <summary>
        /// ID of the pointer that owns the current touch; callbacks from other pointers are
        /// ignored.
        /// </summary>
        private int _trackedTouch;

        private PointerEventData _touch;

        private RectTransform _rectTransform;

        // Position
        private Vector2 _initialPosition;

        /// <summary>
        /// Offset of the current normalized position from the position at touch start, not from the
        /// previous sample.
        /// </summary>
        private Vector2 _touchDelta;

        private Vector2 _screenPosition;

        private Vector2 _lastPosition;

        private Vector2 _normalizedPosition;

        // Velocity
        private float _velocityAverage = 0;

        /// <summary>
        /// Normalized distance moved since the last PositionChanged event; it is reset to zero each
        /// time one is sent.
        /// </summary>
        private float _velocityDistance = 0;

        [Range(0.0f, 1.0f)]
        [Tooltip("This value adjusts the velocity average of drag movements. A higher value weighs the value toward the average, and a lower value weighs it toward the latest sample.")]
        [SerializeField]
        private float _velocityAlpha = 0.7f;

        #endregion


        #region Events
        
        public event EventHandler<PositionEventArgs> PositionChanged;

        public event EventHandler<PositionEventArgs> TouchStarted;

        public event EventHandler<PositionEventArgs> TouchEnded;

        #endregion



        #region Methods.Unity

        private void Awake()
        {
            RectTransform rectTransform = transform as RectTransform;

            if (rectTransform == null)
            {
                throw new NotARectTransformException();
            }

            _rectTransform = rectTransform;
        }
        #endregion


        #region Methods.Public
        
        #region Methods.Public.Events

        #region Methods.Public.Events.Drag
        public void OnDrag(PointerEventData eventData)
        {
            if (ShouldHandleTouch(eventData.pointerId))
            {
                Drag();

                // An event is sent only when the pointer has moved since the last one, and that
                // movement becomes velocity using this frame's deltaTime.
                if (!(_velocityDistance).NearlyEqual(0f) && _pressed)
                {
                    AverageVelocity(Time.deltaTime);
                    _velocityDistance = 0f;
                    SendPositionChangedEvent();
                }
            }
        }

        private bool ShouldHandleTouch(int currentTouchID)
        {
            return (_trackedTouch == currentTouchID);
        }

        private bool ShouldStartTouch()
        {
            return (!_pressed);
        }

        /// <summary>
        /// Reads the position from the PointerEventData stored at pointer down, not from the drag
        /// callback's argument. Distance is added only when the delta from the start point has
        /// changed, but the last position advances on every call.
        /// </summary>
        private void Drag()
        {
            _screenPosition = _touch.position;
            _normalizedPosition = GetNormalizedTouchPosition(_touch.position);
            Vector2 delta = new Vector2(_normalizedPosition.x - _initialPosition.x, _normalizedPosition.y - _initialPosition.y);

            if (IsNewDelta(delta))
            {
                _touchDelta = delta;
                _velocityDistance += (_normalizedPosition - _lastPosition).magnitude;
            }

            _lastPosition = _normalizedPosition;
        }

        /// <summary>
        /// A result nearly equal to zero is discarded and the previous average is kept.
        /// </summary>
        private void AverageVelocity(float time)
        {
            float newAverage = GetVelocityAverage(time);
            _velocityAverage = (newAverage.NearlyEqual(0f)) ? _velocityAverage : newAverage;
        }

        /// <summary>
        /// This is an exponential moving average. With _velocityAlpha 0.7, a previous average of 2
        /// and 0.05 units moved in 0.02 s, the sample is 2.5 and the result is 0.7*2 + 0.3*2.5 =
        /// 2.15. With no previous average, the raw sample is returned.
        /// </summary>
        private float GetVelocityAverage(float time)
        {
            float velocity = _velocityDistance / time;

            if (!_velocityAverage.NearlyEqual(0f))
            {
                velocity = (_velocityAlpha * _velocityAverage) + (1 - _velocityAlpha) * velocity;
            }

            return velocity;
        }

        /// <summary>
        /// True when either axis differs from the stored delta beyond NearlyEqual's tolerance; the
        /// parameter holds the newly computed delta.
        /// </summary>
        private bool IsNewDelta(Vector2 oldDelta)
        {
            return !_touchDelta.x.NearlyEqual(oldDelta.x) || !_touchDelta.y.NearlyEqual(oldDelta.y);
        }

        private void SendPositionChangedEvent()
        {
            if (PositionChanged != null)
            {
                PositionChanged(this, new PositionEventArgs
                {
                    Touch = _touch,
                    Delta = _touchDelta,
                    ScreenTouchPosition = _screenPosition,
                    NormalizedTouchPosition = _normalizedPosition,
                    Velocity = _velocityAverage
                });
            }
        }
        #endregion


        #region Methods.Public.Events.Pointer

        #region Methods.Public.Events.Pointer.Down
        public void OnPointerDown(PointerEventData eventData)
        {
            if (ShouldStartTouch())
            {
                StartTouch(eventData);
            }
        }

        /// <summary>
        /// Clears values left from any previous touch first, then makes the press point both the
        /// start and the last position, so the first delta is zero.
        /// </summary>
        private void StartTouch(PointerEventData eventData)
        {
            ResetCommonValues();

            _pressed = true;
            _trackedTouch = eventData.pointerId;
            _touch = eventData;
            _screenPosition = eventData.position;
            _normalizedPosition = GetNormalizedTouchPosition(_screenPosition);
            _initialPosition = _normalizedPosition;
            _lastPosition = _normalizedPosition;

            TouchStarted.Raise(this, new PositionEventArgs
            {
                Touch = _touch,
                Delta = _touchDelta,
                ScreenTouchPosition = _screenPosition,
                NormalizedTouchPosition = _normalizedPosition
            });
        }
        #endregion


        #region Methods.Public.Events.Pointer.Up
        public void OnPointerUp(PointerEventData eventData)
        {
            if (ShouldResetTouch(eventData.pointerId))
            {
                ResetTouch();
            }
        }

        private bool ShouldResetTouch(int currentTouchID)
        {
            return (_pressed && _trackedTouch == currentTouchID);
        }

        /// <summary>
        /// The delta is saved before ResetCommonValues zeroes it, so TouchEnded reports the final
        /// offset. _pressed is cleared only after the event, which is why the check below still
        /// passes.
        /// </summary>
        private void ResetTouch()
        {
            Vector2 delta = _touchDelta;

            ResetCommonValues();

            if (_pressed)
            {
                TouchEnded.Raise(this, new PositionEventArgs
                {
                    Touch = _touch,
                    Delta = delta
                });
            }

            _pressed = false;
        }
        #endregion


        /// <summary>
        /// Leaves _pressed and _velocityDistance untouched; callers set _pressed themselves.
        /// </summary>
        private void ResetCommonValues()
        {
            _trackedTouch = 0;
            _initialPosition.Set(0, 0);
            _touchDelta.Set(0, 0);
            _screenPosition.Set(0, 0);
            _normalizedPosition.Set(0, 0);
            _velocityAverage = 0;
        }

        #endregion
        #endregion

        /// <summary>
        /// Converts a screen point to a world point on the rect's plane, using the main camera from
        /// the camera container.
        /// </summary>
        public Vector3 ScreenToWorldPoint(RectTransform rect, Vector3 point)
        {
            Vector3 worldPoint;

            RectTransformUtility.ScreenPointToWorldPointInRectangle(rect, point, _cameraContainer.MainCamera, out worldPoint);

            return worldPoint;

        }

        /// <summary>
        /// Maps a screen point into the rect's local space and divides by half its size, so the
        /// centre is (0,0) and the edges are ±1. For a 200 by 100 rect, local point (50, -25)
        /// becomes (0.5, -0.5). Local point (150, 0) gives 1.5 on x, which is clamped to 1 unless
        /// clamp is false.
        /// </summary>
        public Vector2 ScreenToNormalizedPoint(RectTransform rect, Vector2 point, bool clamp = true)
        {
            Vector2 localPoint;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, point, _cameraContainer.MainCamera, out localPoint);

            Vector2 normalizationValue = rect.rect.size * 0.5f;
            float normalizedX = localPoint.x / normalizationValue.x;
            float normalizedY = localPoint.y / normalizationValue.y;

            if (clamp)
            {
                normalizedX = Mathf.Clamp(normalizedX, -1f, 1f);
                normalizedY = Mathf.Clamp(normalizedY, -1f, 1f);
            }

            return new Vector2(normalizedX, normalizedY);
        }
        
        #endregion


        #region Methods.Private
        
        private Vector2 GetNormalizedTouchPosition(Vector2 dragPoint)
        {
            return ScreenToNormalizedPoint(_rectTransform, dragPoint);
        }
        #endregion
    }
}
