/*
 * Turns each accelerometer reading from the car into a Vector3 and raises AccelerationUpdated with
 * it. The base class starts and stops the sensor and calls OnSensorData for every reading.
 */
using System;
using Sytavan;
using UnityEngine;

namespace Cars.Sensors.DataProviders
{
	/// <summary>
	/// The car's acceleration on its three axes, from its accelerometer.
	/// </summary>
	public class AccelerometerProviderBehaviour : AbstractSensorDataProviderBehaviour
	{
		public event EventHandler<AccelerometerUpdatedEventArgs> AccelerationUpdated;

		protected override SensorControl.SensorDataType[] Sensors
		{
			get { return new[] { SensorControl.SensorDataType.Accel }; }
		}

		protected override void OnSensorData(SensorControl.SensorDataReceivedEventArgs e)
		{
			// A reading with no accelerometer data gives null here and raises nothing.
			var accel = e.GetSensorData<AccelSensorData>();
			if (accel != null)
			{
				AccelerationUpdated.Raise(this, new AccelerometerUpdatedEventArgs { Acceleration = new Vector3(accel.X, accel.Y, accel.Z) });
			}
		}
	}

	public class AccelerometerUpdatedEventArgs : EventArgs
	{
		public Vector3 Acceleration { get; set; }
	}
}
