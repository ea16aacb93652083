using Cars.ToyAdapter;
using Sytavan;
using UnityEngine;

namespace Cars.Sensors.DataProviders
{
	/// <summary>
	/// Streams the sensors a provider needs from whichever car is connected, and hands it each
	/// reading. A car connected later, or again, is picked up on the next frame.
	/// </summary>
	public abstract class AbstractSensorDataProviderBehaviour : MonoBehaviour
	{
		private SensorControl _sensorControl;

		protected abstract SensorControl.SensorDataType[] Sensors { get; }

		protected abstract void OnSensorData(SensorControl.SensorDataReceivedEventArgs e);

		private void Update()
		{
			var sensorControl = SingletonBehaviour<LMQToyAdapterBehaviour>.Instance.SensorControl;
			if (sensorControl != _sensorControl)
			{
				Detach();
				_sensorControl = sensorControl;
				if (_sensorControl != null)
				{
					_sensorControl.SensorDataReceieved += SensorControl_SensorDataReceieved;
					_sensorControl.EnableSensors(Sensors);
				}
			}
		}

		private void SensorControl_SensorDataReceieved(object sender, SensorControl.SensorDataReceivedEventArgs e)
		{
			OnSensorData(e);
		}

		private void Detach()
		{
			if (_sensorControl != null)
			{
				_sensorControl.SensorDataReceieved -= SensorControl_SensorDataReceieved;
				_sensorControl.DisableSensors(Sensors);
				_sensorControl = null;
			}
		}

		private void OnDestroy()
		{
			Detach();
		}
	}
}
