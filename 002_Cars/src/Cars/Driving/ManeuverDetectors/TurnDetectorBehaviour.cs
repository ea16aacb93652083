using System;
using Cars.Sensors.DataProviders;
using Cars.Utils;
using UnityEngine;

namespace Cars.Driving.ManeuverDetectors
{
	/// <summary>
	/// Detects a turn in one direction by summing yaw deltas while the angular velocity has the
	/// same sign as YawThreshold; a positive threshold watches one direction and a negative one the
	/// other.
	/// </summary>
	public class TurnDetectorBehaviour : AbstractManeuverDetectorBehaviour
	{
		/* Exposed Properties
		*****************************************************/
		public float YawThreshold { get { return _yawThreshold; } set { _yawThreshold = value; } }
		public float YawBounds { get { return _yawBounds; } set { _yawBounds = value; } }
		public float ZeroThreshold { get { return _zeroThreshold; } set { _zeroThreshold = value; } }
		public bool StopTurningForDetection { get { return _stopTurningForDetection; } set { _stopTurningForDetection = value; } }

		
		/* Private Variables
		*****************************************************/
		[SerializeField]
		private YawDataProviderBehaviour _yawProvider = default(YawDataProviderBehaviour);

		[SerializeField]
		private float _yawThreshold = default(float);

		[SerializeField]
		private float _yawBounds = default(float);

		[SerializeField]
		private float _zeroThreshold = default(float);

		[SerializeField]
		private bool _stopTurningForDetection = false;

		/// <summary>
		/// Signed sum of wrapped yaw deltas since the last Reset, in degrees.
		/// </summary>
		private float _accumulatedYaw = default(float);
		private bool _turnStarted = default(bool);
		private bool _turnExecuted = default(bool);
		

		/* Abstract Implementations
		*****************************************************/
		public override event EventHandler<ManeuverDetectedEventArgs> ManeuverDetected;

		
		/* MonoBehaviour Functions
		*****************************************************/
		void OnEnable()
		{
			_yawProvider.YawUpdated += _yawProvider_YawUpdated;
		}

		void _yawProvider_YawUpdated(object sender, YawDataEventArgs e)
		{
			// A threshold whose magnitude is at or below ZeroThreshold never counts as turning, so
			// the detector stays idle.
			if (IsTurning(e.AngularVelocity))
			{
				// Calculate the difference between the two yaw values.
				var difference = e.CurrentYaw - e.PrevYaw;

				// Coerce the differences into a range of 180f...-179f.
				difference = difference > 180f ? -(360 - difference) : difference < -180f ? (360f + difference) : difference;
				
				// Example: with a threshold of 90 and deltas of 30, 40 and 25, the sum reaches 95
				// and the turn counts as executed.
				_accumulatedYaw += difference;
				// The comparison sign follows the threshold sign, so a zero threshold never
				// executes a turn.
				_turnExecuted = (_yawThreshold > 0 && _accumulatedYaw > _yawThreshold) || (_yawThreshold < 0 && _accumulatedYaw < _yawThreshold);
				_turnStarted = true;
				
				// Check if we exceeded the maximum turn amount.
				if (_yawBounds != 0 && IsBoundsExceeded())
				{
					// Overshooting YawBounds drops the whole turn instead of reporting it, so
					// YawBounds should lie beyond the threshold in the same direction.
					Reset();
					return;
				}

				// If we are detecting asynchronously, send out the detected message.
				if (_turnExecuted && !_stopTurningForDetection)
				{
					// Send maneuver detech only once.
					ManeuverDetected.Raise(this, new ManeuverDetectedEventArgs(_maneuverType));
					// Clears the sum so one continuous turn reports once per threshold crossing
					// rather than on every later sample.
					Reset();
				}
			}
			else
			{
				// This is the flag for autonomous turn detection.
				if (_turnExecuted)
				{
					// When StopTurningForDetection is set, the report waits until the turning
					// stops, so it fires on the first sample after the turn ends.
					ManeuverDetected.Raise(this, new ManeuverDetectedEventArgs(_maneuverType));
					Reset();
				}

				// If we are in this frame, we need to reset
				// for the next turn. 
				if (_turnStarted)
				{
					// A turn that began but never reached the threshold is discarded once the
					// rotation stops or reverses.
					Reset();
				}
			}				
		}

		public override void Reset()
		{
			_accumulatedYaw = 0;
			_turnStarted = false;
			_turnExecuted = false;
		}

		private bool IsTurning(float angularVelocity)
		{
			if (_yawThreshold > 0 && Mathf.Abs(_yawThreshold) > _zeroThreshold && angularVelocity > 0)
				return true;

			if (_yawThreshold < 0 && Mathf.Abs(_yawThreshold) > _zeroThreshold && angularVelocity < 0)
				return true;

			return false;
		}

		private bool IsBoundsExceeded()
		{
			return (_yawThreshold > 0 && _accumulatedYaw > _yawBounds) || (_yawThreshold < 0 && _accumulatedYaw < _yawBounds);
		}

		void OnDisable()
		{
			if (_yawProvider != null)
			{
				_yawProvider.YawUpdated -= _yawProvider_YawUpdated;
			}
		}
	}
}
