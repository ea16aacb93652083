/*
 * Turns a list of wanted sensor types into one "sensor" command for the toy, and turns the toy's
 * asynchronous sensor messages back into typed data objects. Both directions share the short arg
 * names in DataTypeValuesForSistrArgs. Outgoing requests join the names of the enabled types.
 * Incoming message keys are looked up there and then built through ObjectTypesForDataTypes. Every
 * change to the enabled list, Interval or Count resends the whole request, so the toy gets the
 * full current set each time. Incoming values can be scaled per sensor type by the optional
 * modifiers passed to the constructor.
 */
using Sytavan.Debug;
using Sytavan.Messages;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Sytavan
{
	public class SensorControl
	{
		public enum SensorDataType
		{
			None,
			GestureAccel,
			GestureGyro,
			Quaternion,
			BasicIMU,
			Attitude,
			Accel,
			Gyro,
			AccelMag,
			PalmDriveYaw,
			PalmDriveSpeed,
			Locator,
			Velocity
		}

		[Serializable]
		public sealed class SensorDataReceivedEventArgs : EventArgs
		{
			private IDictionary<SensorDataType, AbstractSensorData> _sensorData;

			public SensorDataReceivedEventArgs(IDictionary<SensorDataType, AbstractSensorData> sensorData)
			{
				this._sensorData = sensorData;
			}

			/// <summary>
			/// Matches on the exact runtime type, so asking for a base class of a stored object
			/// returns null. If nothing matches, the result is also null.
			/// </summary>
			public T GetSensorData<T>() where T : AbstractSensorData
			{
				foreach (var kvp in _sensorData)
				{
					if (kvp.Value.GetType() == typeof(T))
						return (T)_sensorData[kvp.Key];
				}

				return null;
			}
		}

		public event EventHandler<SensorDataReceivedEventArgs> SensorDataReceieved;

		private const string SensorRequestSistrArgName = "req";

		private static readonly IDictionary<string, SensorDataType> DataTypeValuesForSistrArgs = new Dictionary<string, SensorDataType>()
		{
			{ "gestAccel", SensorDataType.GestureAccel},
			{ "gestGyro", SensorDataType.GestureGyro},
			{ "orientQuat", SensorDataType.Quaternion},
			{ "basicIMU", SensorDataType.BasicIMU},
			{ "att", SensorDataType.Attitude},
			{ "accel", SensorDataType.Accel},
			{ "gyro", SensorDataType.Gyro},
			{ "accelMag", SensorDataType.AccelMag},
			{ "rollYaw", SensorDataType.PalmDriveYaw},
			{ "rollSpeed", SensorDataType.PalmDriveSpeed},
			{ "loc", SensorDataType.Locator},
			{ "vel", SensorDataType.Velocity}
		};

		/// <summary>
		/// Each type named here needs a public constructor taking a single float array, because
		/// MakeSensorData creates instances through Activator.CreateInstance with the parsed
		/// values.
		/// </summary>
		private static readonly IDictionary<SensorDataType, Type> ObjectTypesForDataTypes = new Dictionary<SensorDataType, Type>()
		{
			{ SensorDataType.GestureAccel, typeof(GestureAccelSensorData)},
			{ SensorDataType.GestureGyro, typeof(GestureGyroSensorData)},
			{ SensorDataType.Quaternion, typeof(QuaternionSensorData)},
			{ SensorDataType.BasicIMU, typeof(BasicIMUSensorData)},
			{ SensorDataType.Attitude, typeof(AttitudeSensorData)},
			{ SensorDataType.Accel, typeof(AccelSensorData)},
			{ SensorDataType.Gyro, typeof(GyroSensorData)},
			{ SensorDataType.AccelMag, typeof(AccelMagSensorData)},
			{ SensorDataType.PalmDriveYaw, typeof(PalmDriveYawSensorData)},
			{ SensorDataType.PalmDriveSpeed, typeof(PalmDriveSpeedSensorData)},
			{ SensorDataType.Locator, typeof(LocatorSensorData)},
			{ SensorDataType.Velocity, typeof(VelocitySensorData)}
		};

		public int Interval
		{
			get
			{
				return _interval;
			}
			set
			{
				_interval = value;
				// Setting the value sends a new request at once, even when no sensors are enabled,
				// in which case req is "none".
				UpdateSensorStreaming();
			}
		}

		public int Count
		{
			get
			{
				return _count;
			}
			set
			{
				_count = value;
				UpdateSensorStreaming();
			}
		}

		private IToy _toy;
		private int _interval = 250;
		private int _count;
		/// <summary>
		/// This is a list, not a set: enabling a type twice stores it twice and puts it twice in
		/// req. Each DisableSensors call removes only one occurrence.
		/// </summary>
		private IList<SensorDataType> _enabledSensors = new List<SensorDataType>();
		private IDictionary<SensorDataType, float> _modifiers;

		/// <summary>
		/// A null modifiers map leaves every value unscaled. The handler is attached here, so
		/// decoding starts as soon as the object exists.
		/// </summary>
		public SensorControl(IToy toy, Dictionary<SensorDataType, float> modifiers = null)
		{
			this._toy = toy;
			this._toy.ReceivedAsyncMessage += Toy_ReceivedAsyncMessage;
			this._modifiers = modifiers;
		}

		public int EnableSensor(SensorDataType type)
		{
			return EnableSensors(new SensorDataType[] { type });
		}

		public int EnableSensors(SensorDataType[] types)
		{
			for (int i = 0; i < types.Length; i++)
			{
				_enabledSensors.Add(types[i]);
			}

			return UpdateSensorStreaming();
		}

		public int DisableSensor(SensorDataType type)
		{
			return DisableSensors(new SensorDataType[] { type });
		}

		public int DisableSensors(SensorDataType[] types)
		{
			for (int i = 0; i < types.Length; i++)
			{
				_enabledSensors.Remove(types[i]);
			}

			return UpdateSensorStreaming();
		}

		public int DisableAllSensors()
		{
			_enabledSensors.Clear();
			return UpdateSensorStreaming();
		}

		/// <summary>
		/// Returns whatever the toy's SendSistr returns for the command. For example, with Accel
		/// then Gyro enabled, Interval 250 and Count 0, the args are req=accel,gyro, interval=250
		/// and count=0 inside c:sensor(...).
		/// </summary>
		private int UpdateSensorStreaming()
		{
			string[] sistrStrs = new string[_enabledSensors.Count];
			for (int i = 0; i < _enabledSensors.Count; i++)
			{
				foreach (var kvp in DataTypeValuesForSistrArgs)
				{
					if (kvp.Value == _enabledSensors[i])
					{
						sistrStrs[i] = kvp.Key;
						break;
					}
				}
			}

			Dictionary<string, string> dict = new Dictionary<string, string>();
			// An empty list is sent as the literal none rather than as an empty value.
			if (sistrStrs.Length > 0)
				dict[SensorRequestSistrArgName] = String.Join(",", sistrStrs);
			else
				dict[SensorRequestSistrArgName] = "none";
			dict["interval"] = Interval.ToString();
			dict["count"] = Count.ToString();

			return _toy.SendSistr(SistrFactory.MakeCommandSistr("sensor", dict));
		}

		private void Toy_ReceivedAsyncMessage(object sender, ToyReceivedAsyncMessageEventArgs e)
		{
			// Non-sensor messages are ignored, and with no subscriber nothing is parsed at all.
			if (e.AsyncMessage.Type != AsyncMessage.AsyncMessageType.Sensor || SensorDataReceieved == null)
				return;

			IDictionary<SensorDataType, AbstractSensorData> receievedSensors = new Dictionary<SensorDataType, AbstractSensorData>();

			foreach (var kvp in e.AsyncMessage.Data)
			{
				// Keys without a known arg name are skipped instead of failing the whole message.
				if (!DataTypeValuesForSistrArgs.ContainsKey(kvp.Key))
					continue;

				SensorDataType sensorType = DataTypeValuesForSistrArgs[kvp.Key];

				// Each value is a comma-separated list of floats. A part that fails to parse
				// becomes 0, since TryParse sets result to 0 on failure.
				string[] strFloats = kvp.Value.Split(new char[] { ',' });
				float[] floatData = new float[strFloats.Length];
				for (int i = 0; i < floatData.Length; i++)
				{
					float result = 0.0f;
					float.TryParse(strFloats[i], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result);
					float modifier = 1.0f;
					// The same factor applies to every float of that type; for example, "1.5,2"
					// with modifier 2 gives [3, 4].
					if (_modifiers != null && _modifiers.ContainsKey(sensorType))
						_modifiers.TryGetValue(sensorType, out modifier);

					floatData[i] = result * modifier;
				}
				AbstractSensorData sensorData = MakeSensorData(sensorType, floatData);

				if (sensorData == null)
				{
					DLog.Error("Could not make sensor data from type {0} and floats!", sensorType);
				}
				else
				{
					receievedSensors[sensorType] = sensorData;
				}
			}

			// The event fires once per message, carrying all the decoded sensors, and does not
			// fire at all if none were decoded.
			if (receievedSensors.Count > 0)
				SensorDataReceieved(this, new SensorDataReceivedEventArgs(receievedSensors));
		}

		private AbstractSensorData MakeSensorData(SensorDataType type, float[] floatData)
		{
			if (!ObjectTypesForDataTypes.ContainsKey(type))
			{
				DLog.Error("Cannot make a sensor data, the type is not known: {0}", type);
				return null;
			}

			Type objType = ObjectTypesForDataTypes[type];

			// A float[] is not an object[], so the array is passed as the single constructor
			// argument.
			var instance = Activator.CreateInstance(objType, floatData);

			return (AbstractSensorData)instance;
		}
	}
}
