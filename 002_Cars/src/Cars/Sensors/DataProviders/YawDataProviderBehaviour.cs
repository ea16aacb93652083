using System;
using Sytavan;
using UnityEngine;

namespace Cars.Sensors.DataProviders
{
	/// <summary>
	/// The car's heading and how fast it turns (degrees a second), from its attitude sensor.
	/// </summary>
	public class YawDataProviderBehaviour : AbstractSensorDataProviderBehaviour
	{
		private float? _yaw;
		private float _time;

		public event EventHandler<YawDataEventArgs> YawUpdated;

		protected override SensorControl.SensorDataType[] Sensors
		{
			get { return new[] { SensorControl.SensorDataType.Attitude }; }
		}

		protected override void OnSensorData(SensorControl.SensorDataReceivedEventArgs e)
		{
			var attitude = e.GetSensorData<AttitudeSensorData>();
			if (attitude == null)
			{
				return;
			}
			var previous = _yaw ?? attitude.Yaw;
			var elapsed = Time.time - _time;
			// The change is wrapped into -180..180, so a turn through north stays a small change.
			var change = attitude.Yaw - previous;
			change = change > 180f ? change - 360f : change < -180f ? change + 360f : change;
			_yaw = attitude.Yaw;
			_time = Time.time;
			YawUpdated.Raise(this, new YawDataEventArgs
			{
				CurrentYaw = attitude.Yaw,
				PrevYaw = previous,
				AngularVelocity = elapsed > 0f ? change / elapsed : 0f
			});
		}
	}

	public class YawDataEventArgs : EventArgs
	{
		public float CurrentYaw { get; set; }
		public float PrevYaw { get; set; }
		public float AngularVelocity { get; set; }
	}
}
