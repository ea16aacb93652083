/*
 * Sealed event data holding one temperature reading in both Celsius and Fahrenheit; both values
 * are stored as given, with no conversion or consistency check between them.
 */
using System;

namespace Sytavan {
    [Serializable]
    public sealed class TemperatureReceivedEventArgs : System.EventArgs {
		#region public properties

		public float TemperatureCelcius { get; private set; }
		
		public float TemperatureFarenheit { get; private set; }

		#endregion

		#region constructors

		public TemperatureReceivedEventArgs(float temperatureCelcius, float temperatureFarenheit)
		{
			TemperatureCelcius = temperatureCelcius;
			TemperatureFarenheit = temperatureFarenheit;
		}

		#endregion
    }
}
