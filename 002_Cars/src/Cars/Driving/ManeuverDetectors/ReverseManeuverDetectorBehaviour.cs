/*
 * Reports sustained reversing. The reverse-on-hold component's Started and Stopped events set a
 * reversing flag, and speed updates store the latest speed. Update adds frame time while the car
 * is reversing and the stored speed is positive. Once the total reaches the threshold, the event
 * is raised on every frame after that. This continues until a stop, or a speed update at or below
 * zero while reversing, calls Reset.
 */
using System;
using Cars.Sensors.DataProviders;
using UnityEngine;

namespace Cars.Driving.ManeuverDetectors
{
    public class ReverseManeuverDetectorBehaviour : AbstractManeuverDetectorBehaviour
    {
        public override event EventHandler<ManeuverDetectedEventArgs> ManeuverDetected;

        [SerializeField] 
        private ReportReverseOnHoldBehaviour _reverseOnHold;

        [SerializeField] 
        private SpeedDataProviderBehaviour _locatorDataProvider;
        
        [SerializeField]
        private float _durationThreshold;

        private float _accumulatedTime;
        private bool _reversing;
        /// <summary>
        /// The latest speed from the locator. Update reads it, so the timer runs only while the
        /// most recent update reported a positive speed.
        /// </summary>
        private float _speed;

        private void Awake()
        {
            _reverseOnHold.Started += ReverseOnHold_Started;
            _reverseOnHold.Stopped += ReverseOnHold_Stopped;
            _locatorDataProvider.LocatorUpdated += LocatorDataProvider_LocatorUpdated;
        }
        
        private void Update()
        {
            if( _reversing && _speed > 0)
            {
                _accumulatedTime += Time.deltaTime;

                if( _accumulatedTime >= _durationThreshold )
                {
                    ManeuverDetected.Raise(this, new ManeuverDetectedEventArgs(_maneuverType));
                }
            }
        }

        private void OnDestroy()
        {
            if (_reverseOnHold != null)
            {
                _reverseOnHold.Started -= ReverseOnHold_Started;
                _reverseOnHold.Stopped -= ReverseOnHold_Stopped;
            }

            if (_locatorDataProvider != null)
            {
                _locatorDataProvider.LocatorUpdated -= LocatorDataProvider_LocatorUpdated;
            }
        }

        /// <summary>
        /// Clears only the timer and leaves the reversing flag as it is, so timing restarts at zero
        /// while the hold continues.
        /// </summary>
        public override void Reset()
        {
            _accumulatedTime = 0;
        }

        private void LocatorDataProvider_LocatorUpdated(object sender, LocatorDataEventArgs e)
        {
            _speed = e.Speed;

            if( _reversing && _speed <= 0 )
            {
                Reset();
            }
        }

        private void ReverseOnHold_Started(object sender, EventArgs e)
        {
            _reversing = true;
        }

        private void ReverseOnHold_Stopped(object sender, EventArgs e)
        {
            _reversing = false;
            Reset();
        }
    }
}
