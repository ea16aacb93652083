/*
 * Raises ManeuverDetected repeatedly while the device stays upside down. Each accelerometer
 * reading sets a flag and, when z first drops below _accelerometerThreshold, records the time.
 * Update checks that flag every frame and fires once z has stayed below the threshold for
 * _durationInSeconds, then moves the start time forward so the event repeats for as long as the
 * device stays flipped.
 */
using System;
using Cars.Sensors.DataProviders;
using UnityEngine;

namespace Cars.Driving.ManeuverDetectors
{
	public class UpsideDownManeuverDetectorBehaviour : AbstractManeuverDetectorBehaviour
	{
		/* Public Variables
		******************************************************/
		[SerializeField]
		AccelerometerProviderBehaviour _accelerometer = default(AccelerometerProviderBehaviour);

		[SerializeField]
		float _accelerometerThreshold = default(float);

		[SerializeField]
		float _durationInSeconds = 2f;
		
		[SerializeField]
		float _retriggerDuration = 3f;


		/* Private Variables
		*******************************************************/
		bool _withinThreshold;
		float _startTime = 0f;
		float _accelerometerZ;


		/* AbstractManeuverDetectorBehavior Implementations
		********************************************************/
		public override event EventHandler<ManeuverDetectedEventArgs> ManeuverDetected;

		public override void Reset() {}


		/* MonoBehaviour Functions
		*********************************************************/
		void Awake()
		{
			_accelerometer.AccelerationUpdated += _accelerometer_AccelerationUpdated;
		}

		void _accelerometer_AccelerationUpdated(object sender, AccelerometerUpdatedEventArgs e)
		{
			_accelerometerZ = e.Acceleration.z;

			// A reading exactly equal to the threshold matches neither branch, so the current
			// state stays as it is.
			if (_withinThreshold && _accelerometerZ > _accelerometerThreshold) 
			{
				_withinThreshold = false;
				_startTime = 0f;
			}
			else if(!_withinThreshold && _accelerometerZ < _accelerometerThreshold) 
			{
				_withinThreshold = true;
				_startTime = Time.time;
			}
		}

		void Update()
		{
			if(_withinThreshold && Time.time > _startTime + _durationInSeconds)
			{
				ManeuverDetected.Raise(this, new ManeuverDetectedEventArgs(_maneuverType));
				// With the defaults of 2 and 3 seconds, a flip at t=10 fires just after 12, then
				// just after 17, 22 and so on, every 5 seconds while flipped.
				_startTime = Time.time + _retriggerDuration;
			}
		}

		void OnDestroy()
		{
			if(_accelerometer != null)
			{
				_accelerometer.AccelerationUpdated -= _accelerometer_AccelerationUpdated;
			}
		}
	}
}
