namespace Sytavan
{
	/// <summary>
	/// Requires exactly three floats: index 0 becomes X, 1 becomes Y, 2 becomes Z.
	/// </summary>
	public abstract class Abstract3AxisSensorData : AbstractSensorData {
		protected Abstract3AxisSensorData(float[] floatData) : base(floatData, 3) {
			X = floatData[0];
			Y = floatData[1];
			Z = floatData[2];
		}

		public float X { get; private set; }

		public float Y { get; private set; }

		public float Z { get; private set; }
	}

	/// <summary>
	/// Requires exactly three floats: pitch, roll and yaw, in that order.
	/// </summary>
	public abstract class AbstractAttitudeSensorData : AbstractSensorData {
		protected AbstractAttitudeSensorData(float[] floatData) : base(floatData, 3) {
			Pitch = floatData[0];
			Roll = floatData[1];
			Yaw = floatData[2];
		}

		public float Pitch { get; private set; }

		public float Roll { get; private set; }

		public float Yaw { get; private set; }
	}
}
