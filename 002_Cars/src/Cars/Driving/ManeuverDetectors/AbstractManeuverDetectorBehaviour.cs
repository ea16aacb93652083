/*
 * Base for maneuver detector components: it holds a maneuver type set in the inspector, and each
 * subclass supplies the detection event and a Reset that clears its detection state.
 */
using System;
using UnityEngine;

namespace Cars.Driving.ManeuverDetectors
{
    public abstract class AbstractManeuverDetectorBehaviour : MonoBehaviour, IManeuverDetector
    {
        public ManeuverType ManeuverType
        {
            get { return _maneuverType;  }
        }

        [SerializeField]
        protected ManeuverType _maneuverType;

        public abstract event EventHandler<ManeuverDetectedEventArgs> ManeuverDetected;
        public abstract void Reset();
    }
}
