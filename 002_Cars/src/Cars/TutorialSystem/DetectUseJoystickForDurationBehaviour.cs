/*
 * Raises this monitor's report when the player has both held the joystick for a total time and
 * moved it enough. Awake subscribes to the drag component's start, move and end events. Hold time
 * is summed across touches, and drag magnitude is summed across position updates; each event
 * re-checks both thresholds.
 */
using UnityEngine;
using Drive;
using Cars.Driving;
using System;

namespace Cars.TutorialSystem
{
    public class DetectUseJoystickForDurationBehaviour : ModulePresentationV2.AbstractMonitorBehaviour
    {
        [SerializeField]
        private DragTouchBehaviour _dragTouch;
        [SerializeField]
        private float _dragDuration;
        private float _accumulatedTime;
        private float _startDragTime;
        private float _accumulatedDragMagnitude;
        [SerializeField]
        private float _accumulatedMagnitudeThreshold = 5f;
        private void Awake()
        {
            _dragTouch.TouchStarted += _dragTouch_TouchStarted;
			_dragTouch.TouchEnded += _dragTouch_TouchEnded;
            _dragTouch.PositionChanged += _dragTouch_PositionChanged;
        }

        private void OnDestroy()
        {
            if (_dragTouch != null)
            {
                _dragTouch.TouchStarted -= _dragTouch_TouchStarted;
				_dragTouch.TouchEnded -= _dragTouch_TouchEnded;
                _dragTouch.PositionChanged -= _dragTouch_PositionChanged;
            }
        }

        void _dragTouch_TouchStarted(object sender, PositionEventArgs e)
        {
            _startDragTime = Time.time;
            EvaluateCondition();
        }

        void _dragTouch_PositionChanged(object sender, PositionEventArgs e)
        {
            // Adds the length of the normalized touch position on every update, e.g. ten updates
            // of length 0.5 add 5 and meet the default threshold of 5.
            _accumulatedDragMagnitude += e.NormalizedTouchPosition.magnitude;
            EvaluateCondition();
        }

        void _dragTouch_TouchEnded(object sender, PositionEventArgs e)
        {
            // Hold time is only counted at release, so a drag still in progress adds nothing until
            // it ends.
            _accumulatedTime += Time.time - _startDragTime;
            EvaluateCondition();
        }

        void EvaluateCondition()
        {
            // Both totals must pass; a long hold with little movement, or much movement in a short
            // hold, does not report.
            if (_accumulatedTime >= _dragDuration && _accumulatedDragMagnitude >= _accumulatedMagnitudeThreshold)
            {
                OnReported(EventArgs.Empty);
            }
        }
        
    }
}
