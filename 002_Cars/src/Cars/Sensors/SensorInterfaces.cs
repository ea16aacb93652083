/*
 * Contracts for components that report touches on the car and collisions it detects, with the
 * event data for a touch.
 */
using System;
using Sytavan;

namespace Cars.Sensors
{
    public interface ICapactiveTouchResponseProvider
    {
        event EventHandler<CapacitiveTouchEventArgs> CapacitiveTouchResponseReceived;
    }

    public interface ICollisionDetectedProvider
    {
        event EventHandler<EventArgs> CollisionDetected;

        /// <summary>
        /// Callers may omit any argument and get the default shown; implementers receive the values
        /// exactly as given.
        /// </summary>
        void ConfigureCollisionDetection(int method = 2, int xThreshold = 180, int xSpeed = 130,
                                         int yThreshold = 180, int ySpeed = 130, int deadTime = 100);

        void EnableCollisionDetection();

        void DisableCollisionDetection();
    }

    /// <summary>
    /// Where the car was touched.
    /// </summary>
    public class CapacitiveTouchEventArgs : EventArgs
    {
        public CapacitiveTouchLocation TouchLocation { get; set; }
    }
}
