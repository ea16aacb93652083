/*
 * Event data for a detected maneuver; it carries the maneuver's type, which is fixed at
 * construction.
 */
using System;

namespace Cars.Driving.ManeuverDetectors
{
    public class ManeuverDetectedEventArgs : EventArgs
    {
        public ManeuverDetectedEventArgs( ManeuverType type )
        {
            Type = type;
        }
        
        public ManeuverType Type { get; private set; }
    }
}
