/*
 * Turns each locator reading from the car into its floor position and speed, and raises
 * LocatorUpdated with the new position and the one before it. _location carries the last position
 * from one reading to the next.
 */
using System;
using Sytavan;
using UnityEngine;

namespace Cars.Sensors.DataProviders
{
	/// <summary>
	/// The car's position on the floor and its speed, from its locator and velocity sensors.
	/// </summary>
	public class SpeedDataProviderBehaviour : AbstractSensorDataProviderBehaviour
	{
		private Vector2? _location;

		public event EventHandler<LocatorDataEventArgs> LocatorUpdated;

		protected override SensorControl.SensorDataType[] Sensors
		{
			get { return new[] { SensorControl.SensorDataType.Locator, SensorControl.SensorDataType.Velocity }; }
		}

		protected override void OnSensorData(SensorControl.SensorDataReceivedEventArgs e)
		{
			var locator = e.GetSensorData<LocatorSensorData>();
			if (locator == null)
			{
				return;
			}
			// Velocity may be missing from a reading. Speed is then 0; otherwise it is the length
			// of (X, Y), so (3, 4) gives 5.
			var velocity = e.GetSensorData<VelocitySensorData>();
			var current = new Vector2(locator.X, locator.Y);
			// On the first reading there is no earlier position, so previous equals current and
			// the step is zero.
			var previous = _location ?? current;
			_location = current;
			LocatorUpdated.Raise(this, new LocatorDataEventArgs
			{
				CurrentLocation = current,
				PrevLocation = previous,
				Speed = velocity != null ? new Vector2(velocity.X, velocity.Y).magnitude : 0f
			});
		}
	}

	public class LocatorDataEventArgs : EventArgs
	{
		public Vector2 CurrentLocation { get; set; }
		public Vector2 PrevLocation { get; set; }
		public float Speed { get; set; }
	}
}
