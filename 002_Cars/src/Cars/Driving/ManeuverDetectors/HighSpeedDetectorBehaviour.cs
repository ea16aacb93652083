/*
 * Reports sustained high speed. Each speed update at or above the threshold adds the current
 * frame's Time.deltaTime to a running total. When the total reaches the required time, the event
 * is raised and the total restarts from zero. Any update below the threshold also restarts the
 * total, so the high speed must be unbroken.
 */
using System;
using Cars.Sensors.DataProviders;
using UnityEngine;

namespace Cars.Driving.ManeuverDetectors
{
    public class HighSpeedDetectorBehaviour : AbstractManeuverDetectorBehaviour
    {
        [SerializeField] 
        private SpeedDataProviderBehaviour _speedProvider;

        [SerializeField] 
        private float _highSpeedThreshold;

        [SerializeField]
        private float _timeToMaintainHighSpeed;

        private float _accumulatedTime;

        public override event EventHandler<ManeuverDetectedEventArgs> ManeuverDetected;

        private void Awake()
        {            
            _speedProvider.LocatorUpdated += SpeedProvider_LocatorUpdated;
        }

        private void SpeedProvider_LocatorUpdated(object sender, LocatorDataEventArgs e)
        {
            if (e.Speed >= _highSpeedThreshold)
            {
                _accumulatedTime += Time.deltaTime;
            
                // Example: with a required time of 2 and one update per frame at a deltaTime of
                // 0.02, the event fires at about the 100th consecutive fast update, and then needs
                // another 100.
                if (_accumulatedTime >= _timeToMaintainHighSpeed)
                {
                    ManeuverDetected.Raise(this, new ManeuverDetectedEventArgs(_maneuverType));
                    Reset();
                }
            }
            else
            {
                Reset();
            }
        }

        public override void Reset()
        {
            _accumulatedTime = 0;
        }

        private void OnDestroy()
        {
            if (_speedProvider != null)
            {
                _speedProvider.LocatorUpdated -= SpeedProvider_LocatorUpdated;
            }
        }
    }
}
