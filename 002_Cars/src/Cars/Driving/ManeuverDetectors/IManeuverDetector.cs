using System;

namespace Cars.Driving.ManeuverDetectors
{
    /// <summary>
    /// Watches the car for one kind of maneuver and tells when it happens.
    /// </summary>
    public interface IManeuverDetector
    {
        ManeuverType ManeuverType { get; }

        event EventHandler<ManeuverDetectedEventArgs> ManeuverDetected;

        void Reset();
    }
}
