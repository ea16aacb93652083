/*
 * Event argument types for device readings: a version number pair, a 2D velocity, three
 * accelerometer axes, an orientation quaternion, a 2D position, roll/pitch/yaw angles and a 3D
 * gyro vector. Only the version arguments are fixed at construction. Every other type has a
 * parameterless constructor and public setters, so whoever raises the event creates the object and
 * fills in its values afterwards.
 */
namespace Cars.APIinterfaces
{
    using System;
    using UnityEngine;

    [Serializable]
    public class ToyVersionReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// Major and minor are set once here, and the private setters give handlers read-only
        /// access.
        /// </summary>
        public ToyVersionReceivedEventArgs(int major, int minor)
        {
            this.Major = major;
            this.Minor = minor;
        }

        public int Major { get; private set; }

        public int Minor { get; private set; }
    }

    [Serializable]
    public sealed class VelocityUpdatedEventArgs : EventArgs
    {
        public VelocityUpdatedEventArgs()
        {
        }

        public Vector2 Velocity { get; set; }
    }

    [Serializable]
    public sealed class AccelerometerUpdatedEventArgs : EventArgs
    {
        public AccelerometerUpdatedEventArgs()
        {
        }

        /// <summary>
        /// Each axis is kept as its own float rather than as a Vector3, unlike GyroData.
        /// </summary>
        public float X { get; set; }

        public float Y { get; set; }

        public float Z { get; set; }
    }

    [Serializable]
    public sealed class QuaternionUpdatedEventArgs : EventArgs
    {
        public QuaternionUpdatedEventArgs()
        {
        }

        public Quaternion Quaternion { get; set; }
    }

    [Serializable]
    public sealed class LocationUpdatedEventArgs : EventArgs
    {
        public LocationUpdatedEventArgs()
        {
        }

        public Vector2 Position { get; set; }
    }

    [Serializable]
    public sealed class EulerAnglesUpdatedEventArgs : EventArgs
    {
        public EulerAnglesUpdatedEventArgs()
        {
        }

        public float Roll { get; set; }

        public float Pitch { get; set; }

        public float Yaw { get; set; }
    }

    [Serializable]
    public sealed class GyroDataUpdatedEventArgs : EventArgs
    {
        public GyroDataUpdatedEventArgs()
        {
        }

        public Vector3 GyroData { get; set; }
    }
}
