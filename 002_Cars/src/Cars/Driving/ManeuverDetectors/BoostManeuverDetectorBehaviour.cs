/*
 * Reports a boost maneuver once per boost. The boost-on-hold component's start and stop events set
 * and clear a boosting flag, and the first speed update that arrives while boosting raises
 * ManeuverDetected. The triggered flag blocks any further report until boosting stops. Stopping
 * calls Reset, which clears both flags.
 */
using System;
using Cars.Sensors.DataProviders;
using UnityEngine;

namespace Cars.Driving.ManeuverDetectors
{
    public class BoostManeuverDetectorBehaviour : AbstractManeuverDetectorBehaviour
    {
        public override event EventHandler<ManeuverDetectedEventArgs> ManeuverDetected;

        [SerializeField] 
        private BoostSpeedScaleOnHoldBehaviour _boostOnHold;

        [SerializeField]
        private SpeedDataProviderBehaviour _locatorDataProvider;

        private bool _boosting;
        /// <summary>
        /// Set after the first report in a boost, so later speed updates in the same boost do not
        /// report again.
        /// </summary>
        private bool _triggered;

        private void Awake()
        {
            _boostOnHold.StartedBoosting += BoostOnHold_StartedBoosting;
            _boostOnHold.StoppedBoosting += BoostOnHold_StoppedBoosting;
            _locatorDataProvider.LocatorUpdated += LocatorDataProvider_LocatorUpdated;
        }

        public override void Reset()
        {
            _triggered = false;
            _boosting = false;
        }

        private void BoostOnHold_StartedBoosting(object sender, EventArgs e)
        {
            _boosting = true;
        }

        private void BoostOnHold_StoppedBoosting(object sender, EventArgs e)
        {
            Reset();
        }

        private void LocatorDataProvider_LocatorUpdated(object sender, LocatorDataEventArgs e)
        {
            // Speed >= 0 lets any non-negative speed count, including zero. A boost held while the
            // car stands still therefore reports on the next update.
            if( _boosting && e.Speed >= 0 && !_triggered )
            {
                ManeuverDetected.Raise( this, new ManeuverDetectedEventArgs(_maneuverType) );
                _triggered = true;
            }
        }

        private void OnDestroy()
        {
            if (_boostOnHold != null)
            {
                _boostOnHold.StartedBoosting -= BoostOnHold_StartedBoosting;
                _boostOnHold.StoppedBoosting -= BoostOnHold_StoppedBoosting;
            }

            if (_locatorDataProvider != null)
            {
                _locatorDataProvider.LocatorUpdated -= LocatorDataProvider_LocatorUpdated;
            }
        }
    }
}
