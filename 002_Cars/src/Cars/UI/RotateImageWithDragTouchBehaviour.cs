/*
 * Tilts an object around Z to follow a horizontal drag. The normalised touch X is clamped to -1..1
 * and multiplied by _rotationFactor, and the object optionally snaps back to level when the touch
 * ends. Start and move share the same mapping, so the tilt is correct from the first touch.
 */
using Cars.Driving;
using UnityEngine;

namespace Cars.UI
{
    public class RotateImageWithDragTouchBehaviour : MonoBehaviour
    {
        [SerializeField]
        private GameObject _objectToRotate;

        [SerializeField]
        private Drive.DragTouchBehaviour _dragTouch;

        [SerializeField]
        private bool _snapCenterOnTouchFinished = true;

        /// <summary>
        /// This is the tilt in degrees at full deflection; the negative default turns a rightward
        /// drag clockwise.
        /// </summary>
        [SerializeField]
        private int _rotationFactor = -20;

        private void Awake()
        {
            _dragTouch.PositionChanged += _dragTouch_PositionChanged;
            _dragTouch.TouchEnded += _dragTouch_TouchEnded;
            _dragTouch.TouchStarted += _dragTouch_TouchStarted;
        }

        private void _dragTouch_TouchStarted(object sender, PositionEventArgs e)
        {
            // Example: with x 0.5 and factor -20, z is -10 degrees. With x 2, the value clamps to
            // 1 and z is -20.
            float z = Mathf.Clamp(e.NormalizedTouchPosition.x, -1f, 1f) * _rotationFactor;
            // Assigning eulerAngles sets absolute rotation, so any X or Y rotation on the object
            // is reset to zero.
            _objectToRotate.transform.eulerAngles = new Vector3(0f, 0f, z);
        }

        private void _dragTouch_PositionChanged(object sender, PositionEventArgs e)
        {
            float z = Mathf.Clamp(e.NormalizedTouchPosition.x, -1f, 1f) * _rotationFactor;
            _objectToRotate.transform.eulerAngles = new Vector3(0f, 0f, z);
        }
        
        private void _dragTouch_TouchEnded(object sender, PositionEventArgs e)
        {
            // When this flag is off, the object keeps the last tilt after release.
            if (_snapCenterOnTouchFinished)
            {
                _objectToRotate.transform.eulerAngles = new Vector3(0f, 0f, 0f);
            }
        }

        private void OnDestroy()
        {
            if (_dragTouch != null)
            {
                _dragTouch.PositionChanged -= _dragTouch_PositionChanged;
                _dragTouch.TouchEnded -= _dragTouch_TouchEnded;
                _dragTouch.TouchStarted -= _dragTouch_TouchStarted;
            }
        }      
    }
}
