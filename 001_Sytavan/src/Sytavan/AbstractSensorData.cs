/*
 * Sensor readings arrive as float arrays and are turned into typed objects whose properties each
 * take one array slot. The base constructor only checks the array, rejecting null and any length
 * other than the one the subclass asks for; it stores nothing. Each subclass passes its required
 * length up and then copies elements by index, which is safe because the base check runs before
 * the subclass body. Readings with the same shape reuse a shared parent, so accelerometer and gyro
 * data, for example, differ only in type.
 */
using System;

namespace Sytavan {

    public abstract class AbstractSensorData {
		#region constructors
		/// <summary>
		/// expectedLength is fixed by each subclass, for instance 4 for quaternions and 1 for
		/// single-value readings; a wrong length fails here with the runtime type name in the
		/// message.
		/// </summary>
		protected AbstractSensorData(float[] floatData, int expectedLength) {
			if (floatData == null) {
				throw new ArgumentNullException("floats");
			}
			if (floatData.Length != expectedLength) {
				throw new ArgumentException(string.Format("Initializing {0} requries a float array of length {1}", GetType().Name, expectedLength));
			}
		}
		#endregion
    }

	public abstract class Abstract2AxisSensorData : AbstractSensorData {
		#region constructors
		/// <summary>
		/// Slot 0 becomes X and slot 1 becomes Y; an array of three floats is rejected by the base
		/// check before either is read.
		/// </summary>
		protected Abstract2AxisSensorData(float[] floatData) : base(floatData, 2) {
			X = floatData[0];
			Y = floatData[1];
		}
		#endregion

		#region public properties
		public float X { get; private set; }
		
		public float Y { get; private set; }
		#endregion
		
    }

	public class GestureAccelSensorData : Abstract3AxisSensorData {
		public GestureAccelSensorData(float[] floatData) : base(floatData) { }
    }
	
	public class GestureGyroSensorData: Abstract3AxisSensorData {
		public GestureGyroSensorData(float[] floatData) : base(floatData) { }
	}

    public class QuaternionSensorData : AbstractSensorData {
		#region constructors
        /// <summary>
        /// Components are taken in array order, so {a, b, c, d} gives Q0=a through Q3=d.
        /// </summary>
        public QuaternionSensorData(float[] floatData) : base(floatData, 4)
		{
			Q0 = floatData[0];
			Q1 = floatData[1];
			Q2 = floatData[2];
			Q3 = floatData[3];
        }
		#endregion
		
		#region public properties
		
		public float Q0 { get; private set; }
		
		public float Q1 { get; private set; }
		 
		public float Q2 { get; private set; }
		
		public float Q3 { get; private set; }
		#endregion
    }

    public class BasicIMUSensorData : AbstractAttitudeSensorData {
        public BasicIMUSensorData(float[] floatData) : base(floatData) { }
    }

    public class AttitudeSensorData : AbstractAttitudeSensorData {
        public AttitudeSensorData(float[] floatData) : base(floatData) { }
    }

    public class AccelSensorData : Abstract3AxisSensorData {
		public AccelSensorData(float[] floatData) : base(floatData) { }
    }

    public class GyroSensorData : Abstract3AxisSensorData {
		public GyroSensorData(float[] floatData) : base(floatData) { }
    }

    public class AccelMagSensorData : AbstractSensorData {
        public AccelMagSensorData(float[] floatData) : base(floatData, 1)
		{
			AccelerometerMagnitude = floatData[0];
        }
		
		public float AccelerometerMagnitude { get; private set; }
    }
	
	public class PalmDriveYawSensorData : AbstractSensorData {
        public PalmDriveYawSensorData(float[] floatData) : base(floatData, 1)
		{
            PalmDriveYaw = floatData[0];
        }
		
		public float PalmDriveYaw { get; private set; }
    }

	public class PalmDriveSpeedSensorData : AbstractSensorData {
        public PalmDriveSpeedSensorData(float[] floatData) : base(floatData, 1)
		{
            PalmDriveSpeed = floatData[0];
        }
		
		public float PalmDriveSpeed { get; private set; }
    }
	
	public class LocatorSensorData : Abstract2AxisSensorData {
        public LocatorSensorData(float[] floatData) : base(floatData) { }
    }

    public class VelocitySensorData : Abstract2AxisSensorData {
        public VelocitySensorData(float[] floatData) : base(floatData) { }
    }
}
