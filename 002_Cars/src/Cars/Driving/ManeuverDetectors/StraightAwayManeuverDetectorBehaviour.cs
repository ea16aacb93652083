/*
 * Reports driving straight for a set distance. Each yaw update adds its wrapped yaw change to a
 * running total. While that total stays strictly inside plus or minus the allowed fluctuation,
 * each locator update adds the distance between the previous and current locations. Passing the
 * minimum distance raises the event, and Reset then clears the distance, the yaw total and the
 * in-bounds flag. A yaw total outside the bounds also triggers Reset.
 */
using System;
using Cars.Sensors.DataProviders;
using UnityEngine;

namespace Cars.Driving.ManeuverDetectors
{
    public class StraightAwayManeuverDetectorBehaviour : AbstractManeuverDetectorBehaviour
    {
        public override event EventHandler<ManeuverDetectedEventArgs> ManeuverDetected;

        [SerializeField]
        private YawDataProviderBehaviour _yawProvider;

        [SerializeField]
        private SpeedDataProviderBehaviour _locatorProvider;

        [SerializeField]
        private float _maxYawFlucuation;

        [SerializeField]
        private float _minimumDistance;

        private bool _yawInBounds;

        private float _accumulatedDistance;

        private float _accumulatedYaw;

        private void Start()
        {
            _yawProvider.YawUpdated += YawDataProvider_Updated;
            _locatorProvider.LocatorUpdated += _locatorProvider_LocatorUpdated;
        }

        public override void Reset()
        {
            _yawInBounds = false;
            _accumulatedDistance = 0;
            _accumulatedYaw = 0;
        }

        private void _locatorProvider_LocatorUpdated(object sender, LocatorDataEventArgs e)
        {
            // Distance counts only after a yaw update has found the heading in bounds, so any
            // movement before the first yaw update is ignored.
            if( _yawInBounds)
            {
                _accumulatedDistance += Vector2.Distance(e.CurrentLocation, e.PrevLocation);

                if( _accumulatedDistance > _minimumDistance)
                {
                    ManeuverDetected.Raise( this, new ManeuverDetectedEventArgs(_maneuverType) );
                    Reset();
                }
            }
        }

        private void YawDataProvider_Updated(object sender, YawDataEventArgs e)
        {
            float diff = e.CurrentYaw - e.PrevYaw;

            // Wraps the change into the range -180 to 180 across the 0/360 seam. A change from 355
            // to 5 gives -350, which becomes 10, and a change of 350 becomes -10.
            diff = diff > 180 ? -(360 - diff) :  diff < -180 ? 360 + diff : diff;

            _accumulatedYaw = _accumulatedYaw + diff;

            if( _accumulatedYaw < _maxYawFlucuation && _accumulatedYaw > -_maxYawFlucuation )
            {
                _yawInBounds = true;
            }

            else
            {
                Reset();
            }
        }

        private void OnDestroy()
        {
            if (_yawProvider != null)
            {
                _yawProvider.YawUpdated -= YawDataProvider_Updated;
            }

            if (_locatorProvider != null)
            {
                _locatorProvider.LocatorUpdated -= _locatorProvider_LocatorUpdated;
            }
        }
    }
}
