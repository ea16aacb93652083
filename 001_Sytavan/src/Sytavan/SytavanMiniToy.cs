/*
 * Drives one kind of toy by turning each public call into a command string through SistrFactory
 * and handing it to the inherited SendSistr. Requests such as the battery, version, SKU and
 * chassis queries only send. The answer arrives later in HandleReceivedSistr, matched by a reply
 * name equal to the command name, and is raised as the matching event. Sensor streaming goes
 * through the SensorControl built over this same object. The inherited aiming events switch the
 * back light fully on and off.
 */
using Sytavan.Messages;
using Sytavan.Util;
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Sytavan
{
	public class SytavanMiniToy : SytavanV2AbstractToy, ISensorControlProvider, IRawMotorDrivable, IWake, ISKUReadable, IChassisIDReadable
	{
		public SytavanMiniToy(IntPtr nativeToy, string discoveryString) : base(nativeToy, discoveryString)
		{
			// SensorControl subscribes to this toy's async messages in its constructor, so it must
			// be built on this instance to see sensor data.
			SensorControl = new SensorControl(this);
			StartedAiming += OnStartedAiming;
			StoppedAiming += OnStoppedAiming;
		}

		public SensorControl SensorControl { get; private set; }

		public event EventHandler<BatteryPercentageReceivedEventArgs> BatteryPercentageReceived;
		public event EventHandler<VersionReceivedEventArgs> VersionReceived;
		public event EventHandler<BatteryVoltageReceivedEventArgs> BatteryVoltageReceived;
		public event EventHandler<BatteryStateReceivedEventArgs> BatteryStateReceived;
		public event EventHandler<SKUReceivedEventArgs> SKUReceived;
		public event EventHandler<ChassisIDReceivedEventArgs> ChassisIDReceived;

		public class BatteryVoltageReceivedEventArgs : EventArgs
		{
			public BatteryVoltageReceivedEventArgs(float voltage)
			{
				this.Voltage = voltage;
			}

			public float Voltage
			{
				get;
				private set;
			}
		}

		public class BatteryStateReceivedEventArgs : EventArgs
		{
			public BatteryStateReceivedEventArgs(string state)
			{
				this.State = state;
			}

			public string State
			{
				get;
				private set;
			}
		}

		/// <summary>
		/// Sends the same setbackled command as the aiming handlers, so the next aim start or stop
		/// replaces this brightness with 1.0 or 0.0. The value is not clamped here.
		/// </summary>
		public void SetAimLightBrightness(float brightness)
		{
			var args = new Dictionary<string, string>()
			{
				{ "bright" , brightness.ToString(CultureInfo.InvariantCulture)}
			};
			string sistr = SistrFactory.MakeCommandSistr("setbackled", args);
			SendSistr(sistr);
		}

		/// <summary>
		/// Numbers go out through ToString() with the invariant culture, so they always use a
		/// decimal point, e.g. "0.5".
		/// </summary>
		public void SetMainLED(float r, float g, float b)
		{
			var args = new Dictionary<string, string>()
			{
				{ "r" , r.ToString(CultureInfo.InvariantCulture)},
				{ "g" , g.ToString(CultureInfo.InvariantCulture)},
				{ "b" , b.ToString(CultureInfo.InvariantCulture)}
			};
			string sistr = SistrFactory.MakeCommandSistr("setbodyled", args);
			SendSistr(sistr);
		}

		/// <summary>
		/// Uses the same argument format as SetMainLED, under a different command name.
		/// </summary>
		public void SetUserColor(float r, float g, float b)
		{
			var args = new Dictionary<string, string>()
			{
				{ "r" , r.ToString(CultureInfo.InvariantCulture)},
				{ "g" , g.ToString(CultureInfo.InvariantCulture)},
				{ "b" , b.ToString(CultureInfo.InvariantCulture)}
			};
			string sistr = SistrFactory.MakeCommandSistr("setusercolor", args);
			SendSistr(sistr);
		}

		private void OnStartedAiming(object sender, EventArgs eventArgs)
		{
			var args = new Dictionary<string, string>()
			{
				{ "bright" , "1.0"}
			};
			string sistr = SistrFactory.MakeCommandSistr("setbackled", args);
			SendSistr(sistr);
		}

		private void OnStoppedAiming(object sender, EventArgs eventArgs)
		{
			var args = new Dictionary<string, string>()
			{
				{ "bright" , "0.0"}
			};
			string sistr = SistrFactory.MakeCommandSistr("setbackled", args);
			SendSistr(sistr);
		}

		/// <summary>
		/// Stabilization uses one command, setstabil, with val=1 to enable and val=0 to disable.
		/// </summary>
		public void EnableStabilization()
		{
			var args = new Dictionary<string, string>()
			{
				{ "val" , "1"}
			};
			string sistr = SistrFactory.MakeCommandSistr("setstabil", args);
			SendSistr(sistr);
		}

		public void DisableStabilization()
		{
			var args = new Dictionary<string, string>()
			{
				{ "val" , "0"}
			};
			string sistr = SistrFactory.MakeCommandSistr("setstabil", args);
			SendSistr(sistr);
		}

		public void DriveWithRawMotors(RawMotorMode leftMode, float leftPower, RawMotorMode rightMode, float rightPower)
		{
			// Powers outside 0..1 are clamped; for example, 1.4 goes out as 1 and -0.2 as 0.
			leftPower = MathUtils.Clamp(leftPower, 0f, 1f);
			rightPower = MathUtils.Clamp(rightPower, 0f, 1f);

			var args = new Dictionary<string, string>()
			{
				{ "lmode" , leftMode.ToString().ToLowerInvariant() },
				{ "rmode" , rightMode.ToString().ToLowerInvariant() },
				{ "lpower", leftPower.ToString(CultureInfo.InvariantCulture)},
				{ "rpower", rightPower.ToString(CultureInfo.InvariantCulture)}
			};
			string sistr = SistrFactory.MakeCommandSistr("rawmotor", args);
			SendSistr(sistr);
		}

		/// <summary>
		/// The result comes back through BatteryPercentageReceived, and only if that event has a
		/// subscriber when the reply arrives.
		/// </summary>
		public void GetBatteryPercentage()
		{
			string sistr = SistrFactory.MakeCommandSistr("getbattpercent");
			SendSistr(sistr);
		}

		public void GetBatteryVoltage()
		{
			string sistr = SistrFactory.MakeCommandSistr("getbattvolt");
			SendSistr(sistr);
		}

		public void GetBatteryState()
		{
			string sistr = SistrFactory.MakeCommandSistr("getbattstate");
			SendSistr(sistr);
		}

		public void GetVersion()
		{
			string sistr = SistrFactory.MakeCommandSistr("fwgetversmainapp");
			SendSistr(sistr);
		}

		public void Wake()
		{
			string sistr = SistrFactory.MakeCommandSistr("wake");
			SendSistr(sistr);
		}

		public void StartIdleLed()
		{
			string sistr = SistrFactory.MakeCommandSistr("startidleled");
			SendSistr(sistr);
		}

		public void SleepAndDisconnect()
		{
			string sistr = SistrFactory.MakeCommandSistr("sleepanddisconnect");
			SendSistr(sistr);
		}

		public void RequestSKU()
		{
			string sistr = SistrFactory.MakeCommandSistr("getsku");
			SendSistr(sistr);
		}

		public void RequestChassisID()
		{
			string sistr = SistrFactory.MakeCommandSistr("getchassisid");
			SendSistr(sistr);
		}

		/// <summary>
		/// Each branch runs only when its event has a subscriber, so a reply with no listener is
		/// dropped, and reply names not listed here are ignored. Missing keys or badly formatted
		/// numbers throw from the dictionary indexer or Parse.
		/// </summary>
		protected override void HandleReceivedSistr(SistrFactory.ParsedSistr sistr)
		{
			if (sistr.Name == "getbattpercent" && BatteryPercentageReceived != null)
			{
				float percent = float.Parse(sistr.DataDictionary["val"], CultureInfo.InvariantCulture);
				BatteryPercentageReceived(this, new BatteryPercentageReceivedEventArgs(percent));
			}
			else if (sistr.Name == "fwgetversmainapp" && VersionReceived != null)
			{
				// Only the first two parts are used, so vers=3.12.1 gives 3 and 12. A version
				// without a '.' makes vers[1] throw.
				string[] vers = sistr.DataDictionary["vers"].Split(new char[] { '.' });
				VersionReceived(this, new VersionReceivedEventArgs(int.Parse(vers[0]), int.Parse(vers[1])));
			}
			else if (sistr.Name == "getbattvolt" && BatteryVoltageReceived != null)
			{
				var volt = float.Parse(sistr.DataDictionary["volt"], CultureInfo.InvariantCulture);
				BatteryVoltageReceived(this, new BatteryVoltageReceivedEventArgs(volt));
			}
			else if (sistr.Name == "getbattstate" && BatteryStateReceived != null)
			{
				var state = sistr.DataDictionary["state"];
				BatteryStateReceived(this, new BatteryStateReceivedEventArgs(state));
			}
			else if (sistr.Name == "getsku" && SKUReceived != null)
			{
				var sku = sistr.DataDictionary["sku"];
				SKUReceived(this, new SKUReceivedEventArgs(sku));
			}
			else if (sistr.Name == "getchassisid" && ChassisIDReceived != null)
			{
				string idStr;
				int chassisId = 0;
				// A reply without an id key is reported as chassis ID 0 rather than failing.
				if (sistr.DataDictionary.TryGetValue("id", out idStr))
				{
					chassisId = int.Parse(idStr);
				}
				ChassisIDReceived(this, new ChassisIDReceivedEventArgs(chassisId));
			}
		}
	}
}
