/*
 * Connects maneuver detectors to the monitor reporting system. While this component is enabled, a
 * detection from any listed detector raises Reported with empty arguments, so listeners learn that
 * a maneuver happened but not which type it was.
 */
using System;
using ModulePresentationV2;
using UnityEngine;

namespace Cars.Driving.ManeuverDetectors
{
    public class ReportOnManeuverDetectedBehaviour : AbstractMonitorBehaviour
    {
        [SerializeField] 
        private AbstractManeuverDetectorBehaviour[] _maneuverDetector;
        
        /// <summary>
        /// Every array entry must be assigned at this point; only OnDisable checks for null.
        /// </summary>
        private void OnEnable()
        {
            for (int i = 0; i < _maneuverDetector.Length; i++)
            {
                _maneuverDetector[i].ManeuverDetected += _maneuverDetector_ManeuverDetected;
            }
        }

        private void _maneuverDetector_ManeuverDetected(object sender, ManeuverDetectedEventArgs e)
        {
            OnReported( EventArgs.Empty );
        }

        private void OnDisable()
        {
            for (int i = 0; i < _maneuverDetector.Length; i++)
            {
                if (_maneuverDetector[i] != null)
                {
                    _maneuverDetector[i].ManeuverDetected -= _maneuverDetector_ManeuverDetected;
                }
            }
        }
    }
}
