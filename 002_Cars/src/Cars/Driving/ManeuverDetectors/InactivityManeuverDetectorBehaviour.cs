/*
 * Reports inactivity when a randomly chosen span of time passes with no button report, no speed
 * above the speed threshold and no yaw rate above the yaw threshold. Update adds each frame's
 * delta time to a timer. Any of those three sources calls Reset, which zeroes the timer and draws
 * a new span between the minimum and the maximum. Reset also runs after the event fires, so a car
 * left idle reports again after each new span.
 */
using System;
using System.Collections.Generic;
using Cars.Sensors.DataProviders;
using ModulePresentationV2;
using UnityEngine;

namespace Cars.Driving.ManeuverDetectors
{
    public class InactivityManeuverDetectorBehaviour : AbstractManeuverDetectorBehaviour
    {
        public override event EventHandler<ManeuverDetectedEventArgs> ManeuverDetected;

        [SerializeField]
        private List<AbstractMonitorBehaviour> _buttonReporters;
        
        [SerializeField] 
        private YawDataProviderBehaviour _yawDataProvider;

        [SerializeField] 
        private SpeedDataProviderBehaviour _locatorDataProvider;

        [SerializeField] 
        private float _yawThreshold = 0.01f;

        [SerializeField] 
        private float _speedThreshold = 0.01f;

        [SerializeField]
        private float _minDurationThreshold = 10;

        [SerializeField]
        private float _maxDurationThreshold = 15;

        /// <summary>
        /// Seconds since the last activity or the last report, compared against _durationThreshold
        /// on every frame.
        /// </summary>
        private float _accumulatedTime;
        private float _prevYaw;
        /// <summary>
        /// The current target span, drawn again on every Reset; with the default settings it falls
        /// between 10 and 15 seconds.
        /// </summary>
        private float _durationThreshold;
        private Vector2 _startLocation;
        private Vector2 _currentLocation;

        void Awake()
        {
            foreach (var button in _buttonReporters)
            {
                button.Reported += Reporter_Reported;
            }

            _locatorDataProvider.LocatorUpdated += LocatorDataProvider_LocatorUpdated;
            _yawDataProvider.YawUpdated += YawDataProviderBehaviour_YawUpdated;

            // Drawn here as well, so the first span is random before any Reset has run.
            _durationThreshold = UnityEngine.Random.Range(_minDurationThreshold, _maxDurationThreshold);
        }

        void Update()
        {
            _accumulatedTime += Time.deltaTime;

            if(_accumulatedTime >= _durationThreshold)
            {
                ManeuverDetected.Raise( this, new ManeuverDetectedEventArgs(_maneuverType) );
                Reset();
            }
        }

        private void Reporter_Reported(object sender, EventArgs e)
        {
            Reset();
        }   

        private void LocatorDataProvider_LocatorUpdated(object sender, LocatorDataEventArgs e)
        {
            // The test is strictly greater, so a speed exactly at the threshold still counts as
            // idle.
            if(e.Speed > _speedThreshold)
                Reset();
        }

        private void YawDataProviderBehaviour_YawUpdated(object sender, YawDataEventArgs e)
        {
            // Taking the absolute value lets a turn in either direction count as activity.
            if(Mathf.Abs(e.AngularVelocity) > _yawThreshold)
                Reset();
        }    
    
        public override void Reset()
        {
            _accumulatedTime = 0;
            _durationThreshold = UnityEngine.Random.Range(_minDurationThreshold, _maxDurationThreshold);
        }

        private void OnDestroy()
        {
            foreach (var button in _buttonReporters)
            {
                if (button != null)
                {
                    button.Reported -= Reporter_Reported;
                }
            }

            if (_yawDataProvider != null)
            {
                _yawDataProvider.YawUpdated -= YawDataProviderBehaviour_YawUpdated;
            }
            
            if (_locatorDataProvider != null)
            {
                _locatorDataProvider.LocatorUpdated -= LocatorDataProvider_LocatorUpdated;
            }
        }    
    }
}
