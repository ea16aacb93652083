/*
 * Reports a sharp turn whenever a yaw update's angular velocity goes past a configured limit.
 * There is no cooldown, so every qualifying update raises the event. With _directionMatters off,
 * the limit applies in both directions; with it on, the sign of the limit selects the direction
 * that counts.
 */
using System;
using Cars.Sensors.DataProviders;
using UnityEngine;

namespace Cars.Driving.ManeuverDetectors
{
    public class SharpTurnDetectorBehaviour : AbstractManeuverDetectorBehaviour
    {
        public override event EventHandler<ManeuverDetectedEventArgs> ManeuverDetected;

        [SerializeField]
        private YawDataProviderBehaviour _yawProvider;

        [SerializeField]
        private float _minAngularVelocity;

        [SerializeField]
        private bool _directionMatters;

        private void Start()
        {
            _yawProvider.YawUpdated += _yawProvider_YawUpdated;

            if (!_directionMatters)
            {
                // Makes the limit non-negative, so the symmetric test below compares against a
                // positive bound and its negation.
                _minAngularVelocity = Mathf.Abs(_minAngularVelocity);
            }
        }

        private void _yawProvider_YawUpdated(object sender, YawDataEventArgs e)
        {
            if (_directionMatters)
            {
                // Example: a limit of -90 reports only rates below -90, and a limit of 90 reports
                // only rates above 90. A limit of 0 never reports.
                if ((_minAngularVelocity < 0 && e.AngularVelocity < _minAngularVelocity) ||
                    (_minAngularVelocity > 0 && e.AngularVelocity > _minAngularVelocity))
                {
                    ManeuverDetected.Raise(this, new ManeuverDetectedEventArgs(_maneuverType));
                }
            }

            else
            {
                if (e.AngularVelocity > _minAngularVelocity || e.AngularVelocity < -_minAngularVelocity)
                {
                    ManeuverDetected.Raise(this, new ManeuverDetectedEventArgs(_maneuverType));
                }
            }
        }

        public override void Reset()
        {
         
        }

        private void OnDestroy()
        {
            if (_yawProvider != null)
            {
                _yawProvider.YawUpdated -= _yawProvider_YawUpdated;
            }
        }
    }
}
