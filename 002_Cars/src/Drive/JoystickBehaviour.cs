/*
 * Turns drag-touch input into an on-screen joystick. Touches from the drag behaviour move a puck
 * within a circular wheel and are sent on as DriveStarted, PositionChanged and DriveEnded, each
 * carrying the touch's normalized position. The puck's resting local position, recorded in Start,
 * is restored when a touch ends or the component is disabled. Handlers are attached in Awake and
 * detached in OnDestroy, which also moves the puck to local x and y 0.
 */
using System;
using Cars.Driving;
using UnityEngine;

namespace Drive
{
  public class JoystickBehaviour : AbstractJoystickBehaviour
  {
    [SerializeField]
    private DragTouchBehaviour _dragBehaviour;

    [SerializeField]
    private Transform _puckObject;

    [SerializeField]
    private float _wheelRadius;

    [SerializeField]
    private float _puckRadius;

    private RectTransform _rectTransform;

    private Vector3 _puckResting;

    private EventHandler<JoystickPositionEventArgs> mPositionChanged;

    public event EventHandler<JoystickPositionEventArgs> PositionChanged
    {
      add { mPositionChanged += value; }
      remove { mPositionChanged -= value; }
    }

    private EventHandler<JoystickPositionEventArgs> mDriveStarted;

    public event EventHandler<JoystickPositionEventArgs> DriveStarted
    {
      add { mDriveStarted += value; }
      remove { mDriveStarted -= value; }
    }

    private EventHandler<JoystickPositionEventArgs> mDriveEnded;

    public event EventHandler<JoystickPositionEventArgs> DriveEnded
    {
      add { mDriveEnded += value; }
      remove { mDriveEnded -= value; }
    }

    private void Awake()
    {
      // This object must have a RectTransform, because PositionPuck reads its position and forward
      // axis on every touch.
      _rectTransform = transform as RectTransform;
      _dragBehaviour.TouchStarted += HandleTouchStarted;
      _dragBehaviour.TouchEnded += HandleTouchEnded;
      _dragBehaviour.PositionChanged += HandlePositionChanged;
    }

    private void Start()
    {
      _puckResting = _puckObject.transform.localPosition;
    }

    private void HandlePositionChanged(object sender, PositionEventArgs e)
    {
      PositionPuck(e.ScreenTouchPosition, _rectTransform.forward);
      // The Vector2 normalized position widens to the Vector3 property with z set to 0.
      mPositionChanged.Raise(this, new JoystickPositionEventArgs { NormalizedVector = e.NormalizedTouchPosition });
    }

    private void HandleTouchEnded(object sender, PositionEventArgs e)
    {
      Reset();
      mDriveEnded.Raise(this, new JoystickPositionEventArgs { NormalizedVector = e.NormalizedTouchPosition });
    }

    private void HandleTouchStarted(object sender, PositionEventArgs e)
    {
      PositionPuck(e.ScreenTouchPosition, _rectTransform.forward);
      mDriveStarted.Raise(this, new JoystickPositionEventArgs { NormalizedVector = e.NormalizedTouchPosition });
    }

    private void OnDisable()
    {
      Reset();
    }

    void OnDestroy()
    {
      if (_puckObject != null)
      {
        _puckObject.localPosition = new Vector3(0f, 0f, _puckObject.localPosition.z);
      }

      if (_dragBehaviour != null)
      {
        _dragBehaviour.TouchStarted -= HandleTouchStarted;
        _dragBehaviour.TouchEnded -= HandleTouchEnded;
        _dragBehaviour.PositionChanged -= HandlePositionChanged;
      }
    }

    private void PositionPuck(Vector3 point, Vector3 normal)
    {
      // Keeps the puck's current offset along the rect's forward axis, so the puck follows the
      // touch only within the wheel's plane.
      float dot = Vector3.Dot(_puckObject.position - _rectTransform.position, normal);
      point = _dragBehaviour.ScreenToWorldPoint(_rectTransform, point);
      Vector3 puckPosition = point + dot * normal;
      _puckObject.position = puckPosition;

      // With a wheel radius of 100 and a puck radius of 20, the puck centre may be at most 80 from
      // the wheel centre.
      float maxDistanceFromWheelCenter = _wheelRadius - _puckRadius;

      float threshold = maxDistanceFromWheelCenter * maxDistanceFromWheelCenter;
      // Lengths are compared squared, so a square root is taken only when clamping: local (120, 0,
      // 0) has 14400, which is over 6400, so it is scaled to (80, 0, 0); local z counts toward
      // this length.
      float magnitude = _puckObject.localPosition.sqrMagnitude;

      if (magnitude > threshold)
      {
        var puckPositionNormalized = _puckObject.localPosition / Mathf.Sqrt(magnitude);
        _puckObject.localPosition = puckPositionNormalized * maxDistanceFromWheelCenter;
      }
    }

    public override void Reset()
    {
      _puckObject.transform.localPosition = _puckResting;
    }
  }
}
