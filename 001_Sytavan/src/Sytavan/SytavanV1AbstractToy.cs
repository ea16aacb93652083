/*
 * Drives a toy by turning each public call into a command string from SistrFactory and passing it
 * to the base SendSistr, then turning parsed replies back into typed events. Requests and replies
 * are decoupled. A Request or Get method only sends, and the answer arrives later through the base
 * ReceivedResponse or ReceivedAsyncMessage events, which the constructor routes to
 * OnReceivedResponse and OnReceivedAsyncMessage. Some methods send the same command, so one reply
 * can raise several events: model and ST version come from one version reply, and MAC address and
 * Bluetooth name from one getbthinfo reply.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Sytavan.Bridge;
using Sytavan.Debug;
using Sytavan.Util;

namespace Sytavan
{
	public abstract class SytavanV1AbstractToy : Toy, ISensorControlProvider, 
		IRollDrivable, IAimable, IBoostable, ITemperatureReadable, IBatteryStateChangeReporter, IPingable, 
		IMACAddressReadable, IFCBCRCReadable, IChassisIDReadable, IModelReadable, ISKUReadable, ISTVersionReadable, ISoftSleepCapable
	{
		#region IToyiSoft

		public event EventHandler<FirmwareVersionEventArgs> STVersionReceived;
		public event EventHandler<MACAddressReceivedEventArgs> MACAddressReceived;
		public event EventHandler<BluetoothNameReceivedEventArgs> BluetoothNameReceived;
		
		#endregion

		#region IAimable

		public event EventHandler<System.EventArgs> StartedAiming;
		public event EventHandler<System.EventArgs> StoppedAiming;

		/// <summary>
		/// Lights the back LED at full brightness and only then raises StartedAiming, so listeners
		/// hear of it after the command has been handed to SendSistr.
		/// </summary>
		public void StartAiming()
		{
			// Turn on Back LED
			SetBackLED(1.0f);
			
			if (StartedAiming != null)
			{
				StartedAiming(this, System.EventArgs.Empty);
			}
		}

		public void StopAiming()
		{
			StopAiming(true);
		}

		/// <summary>
		/// Turns the back LED off and raises StoppedAiming. When resetHeading is true it then sends
		/// a zero heading, followed by a locator reset to x, y and yaw of 0.0, in that order. The
		/// parameterless overload passes true.
		/// </summary>
		public void StopAiming(bool resetHeading)
		{
			// Turn off Back LED
			SetBackLED(0.0f);

			if (StoppedAiming != null)
			{
				StoppedAiming(this, System.EventArgs.Empty);
			}

			if (resetHeading)
			{
				SetZeroHeading();
				ResetLocator();
			}
		}

		/// <summary>
		/// The value goes straight to the back LED command with no range check; StartAiming uses
		/// 1.0 and StopAiming 0.0.
		/// </summary>
		public void SetAimLightBrightness(float brightness)
		{
			SetBackLED(brightness);
		}

		#endregion

		#region IBoostable

		/// <summary>
		/// Boost is kept on the device, not locally. Each call sends setpersoptflags at once, with
		/// enfullspeed under the enable key; StopBoost sends the same value under the disable key.
		/// </summary>
		public void StartBoost()
		{
			var sistrParams = new Dictionary<string, string>()
			{
				{ "enable", "enfullspeed" },
			};
			var sistrStr = SistrFactory.MakeCommandSistr("setpersoptflags", sistrParams);
			SendSistr(sistrStr);
		}

		public void StopBoost()
		{
			var sistrParams = new Dictionary<string, string>()
			{
				{ "disable", "enfullspeed" },
			};
			var sistrStr = SistrFactory.MakeCommandSistr("setpersoptflags", sistrParams);
			SendSistr(sistrStr);
		}

		#endregion

		#region IRollDrivable

		/// <summary>
		/// Roll, StopRoll and RotateAim all go through SendRollCommand and differ only in roll
		/// state and speed. StopRoll keeps the given heading and sends speed 0 with state Stop.
		/// </summary>
		public void Roll(float heading, float speed)
		{
			SendRollCommand(heading, speed, RollState.Go);
		}
		public void StopRoll(float heading)
		{
			SendRollCommand(heading, 0.0f, RollState.Stop);
		}

		#endregion

		#region ISensorControlProvider

		public SensorControl SensorControl
		{
			get;
			private set;
		}

		#endregion
		
		#region IRotatable
		
		/// <summary>
		/// Sends the roll command with the heading, zero speed and the Calib state.
		/// </summary>
		public void RotateAim(float heading)
		{
			SendRollCommand(heading, 0.0f, RollState.Calib);
		}
		
		#endregion
		
		#region ITemperatureReadable
		
		public event EventHandler<TemperatureReceivedEventArgs> TemperatureReceived;
		
		/// <summary>
		/// Only sends the request; the reading comes back later as TemperatureReceived, raised from
		/// OnReceivedResponse.
		/// </summary>
		public void RequestTemperatureReading()
		{
			var sistrString = SistrFactory.MakeCommandSistr(("gettemp"), null);
			
			SendSistr(sistrString);
		}
		
		#endregion

		#region IMACAddressReadable

		/// <summary>
		/// Sends the same getbthinfo command as GetBluetoothName, so a single reply raises
		/// MACAddressReceived and BluetoothNameReceived for whoever is subscribed to each.
		/// </summary>
		public void RequestMACAddress()
		{
			var sistrString = SistrFactory.MakeCommandSistr("getbthinfo", null);
			SendSistr(sistrString);
		}

		#endregion
		
		#region IBatteryStateChangeReporter

		public event EventHandler<BatteryStateChangedEventArgs> BatteryStateChanged;
		
		/// <summary>
		/// Sends setpowernotify with val 1 or 0. Power changes reported after that arrive as async
		/// messages, handled by OnReceivedAsyncMessage.
		/// </summary>
		public void EnableAsyncBatteryStateChangeNotification(bool enable)
		{
			var sistrParams = new Dictionary<string, string>()
			{
				{ "val", enable ? "1" : "0" },
			};
			var sistrString = SistrFactory.MakeCommandSistr("setpowernotify", sistrParams);
			
			SendSistr(sistrString);
		}

		#endregion
		
		#region IBluetoothNameReadable/Writeable
		
		/// <summary>
		/// The name is encoded with EncodeBase64SistrFriendly before it is sent, and the name in a
		/// getbthinfo reply is decoded with the matching DecodeBase64SistrFriendly, so callers deal
		/// in plain text both ways.
		/// </summary>
		public void SetBluetoothName(string name)
		{
			string encodedName = SytavanUtilities.EncodeBase64SistrFriendly(name);
			var sistrParams = new Dictionary<string, string>()
			{
				{ "name", encodedName },
			};
			var sistrString = SistrFactory.MakeCommandSistr("setbthname", sistrParams);
			
			SendSistr(sistrString);
		}
		public void GetBluetoothName()
		{
			var sistrString = SistrFactory.MakeCommandSistr("getbthinfo", null);
			SendSistr(sistrString);
		}

		#endregion
		
		#region IFCBCRCReadable
		
		public event EventHandler<FCBCRCReceivedEventArgs> FCBCRCReceived;
		
		public void RequestFCBCRC()
		{
			var sistrStr = SistrFactory.MakeCommandSistr("getcfgblkcrc", null);
			
			SendSistr(sistrStr);
		}
		
		#endregion
		
		#region IChassisIDReadable
		
		public event EventHandler<ChassisIDReceivedEventArgs> ChassisIDReceived;
		
		public void RequestChassisID()
		{
			var sistrStr = SistrFactory.MakeCommandSistr("getchassisid", null);
			
			SendSistr(sistrStr);
		}
		
		#endregion
		
		#region IModelReadable
		
		public event EventHandler<ModelReceivedEventArgs> ModelReceived;
		
		/// <summary>
		/// Sends the same version command as RequestSTVersion. The one FirmwareGetVersion reply
		/// raises ModelReceived and STVersionReceived, each only if it has subscribers.
		/// </summary>
		public void RequestModel()
		{
			var sistrStr = SistrFactory.MakeCommandSistr ("fwgetversmainapp", null);
			
			SendSistr(sistrStr);
		}
		
		#endregion

		#region ISKUReadable

		public event EventHandler<SKUReceivedEventArgs> SKUReceived;
		
		public void RequestSKU()
		{
			var sistrString = SistrFactory.MakeCommandSistr("getsku", null);
			
			SendSistr(sistrString);
		}

		#endregion

		#region ISTVersionReadable

		public void RequestSTVersion()
		{
			var sistrString = SistrFactory.MakeCommandSistr ("fwgetversmainapp", null);
			
			SendSistr(sistrString);
		}

		#endregion

		#region ISoftSleepCapable

		public event EventHandler<System.EventArgs> EnteredSoftSleep;

		#endregion

		#region IPingable

		public void Ping()
		{
			var sistrString = SistrFactory.MakeCommandSistr("ping", null);

			SendSistr(sistrString);
		}

		#endregion

		#region Constructor

		/// <summary>
		/// The base constructor has already subscribed to the native bridge. Hooking the two base
		/// events here is what connects incoming replies to this class's typed events.
		/// SensorControl is created with this toy and null.
		/// </summary>
		public SytavanV1AbstractToy(IntPtr nativeToy, string discoveryString)
			: base(nativeToy, discoveryString)
		{
			SensorControl = new SensorControl(this, null);
			
			ReceivedResponse += OnReceivedResponse;
			ReceivedAsyncMessage += OnReceivedAsyncMessage;
		}
		
		#endregion
		
		#region Private Methods
		
		/// <summary>
		/// Sets the locator's x, y and yaw to zero; it is called only from StopAiming, after
		/// SetZeroHeading.
		/// </summary>
		private void ResetLocator()
		{
			var sistrParams = new Dictionary<string, string>()
			{
				{ "x", "0.0" },
				{ "y", "0.0" },
				{ "yaw", "0.0" },
			};
			var sistrStr = SistrFactory.MakeCommandSistr("cfglocator", sistrParams);
			SendSistr(sistrStr);
		}

		private void SetZeroHeading()
		{
			var sistrParams = new Dictionary<string, string>()
			{
				{ "val", "0.0" },
			};
			var sistrStr = SistrFactory.MakeCommandSistr("setheading", sistrParams);
			SendSistr(sistrStr);
		}

		private void SetBackLED(float brightness)
		{
			var sistrParams = new Dictionary<string, string>()
			{
				{ "bright", brightness.ToString(CultureInfo.InvariantCulture) },
			};
			var sistrStr = SistrFactory.MakeCommandSistr("setbackled", sistrParams);
			SendSistr(sistrStr);
		}

		/// <summary>
		/// Builds the roll command from the enum name in lower case and from invariant-format
		/// numbers. Example: Roll(90f, 0.5f) gives state go, heading 90 and vel 0.5; StopRoll(90f)
		/// gives state stop, heading 90 and vel 0.
		/// </summary>
		private void SendRollCommand(float heading, float speed, RollState rollState)
		{
			var sistrParams = new Dictionary<string, string>()
			{
				{ "state", rollState.ToString().ToLower() },
				{ "heading", heading.ToString(CultureInfo.InvariantCulture) },
				{ "vel", speed.ToString(CultureInfo.InvariantCulture) },
			};
			var sistrStr = SistrFactory.MakeCommandSistr("roll", sistrParams);
			SendSistr(sistrStr);
		}
		
		#endregion
		
		#region Toy Overrides

		/// <summary>
		/// Replaces the base enterdeepsleep command with sleep plus deepsleep 1; EnterSoftSleep
		/// sends the same sleep command with no parameters.
		/// </summary>
		public override void DeepSleep ()
		{
			var sistrParams = new Dictionary<string, string>()
			{
				{ "deepsleep", "1" },
			};
			var sistrStr = SistrFactory.MakeCommandSistr("sleep", sistrParams);
			SendSistr(sistrStr);
		}

		#endregion

		#region ISoftSleepCapable

		public void EnterSoftSleep()
		{
			var sistrString = SistrFactory.MakeCommandSistr("sleep", null);
			SendSistr(sistrString);
		}

		#endregion

		#region IBatteryStateChangeReporter

		public void RequestBatteryState()
		{
			var sistrStr = SistrFactory.MakeCommandSistr("getbatt", null);
			SendSistr(sistrStr);
		}

		#endregion
		
		#region IStartupPacketSender

		/// <summary>
		/// Sends the same command as EnableAsyncBatteryStateChangeNotification(true).
		/// </summary>
		public void EnablePowerNotifyAsync()
		{
			var sistrParams = new Dictionary<string, string>()
			{
				{ "val", "1" },
			};
			var sistrStr = SistrFactory.MakeCommandSistr("setpowernotify", sistrParams);
			SendSistr(sistrStr);
		}

		#endregion

		/// <summary>
		/// Each case checks for subscribers before it reads the reply data, so replies nobody
		/// listens to are not parsed. Reply types not listed here are ignored.
		/// </summary>
		private void OnReceivedResponse(object sender, ToyReceivedResponseEventArgs e)
		{
			switch (e.Response.Type)
			{
				case Response.ResponseType.GetTemperature:
					if (TemperatureReceived != null) {
						IDictionary<String, String> responseData = e.Response.Data;
						string sdata;
						// A missing tempc or tempf leaves that value at 0. A present value is
						// parsed with the invariant culture, so 21.5 reads as 21.5 whatever the
						// local settings are.
						float tempC = 0f;
						if (responseData.TryGetValue("tempc", out sdata))
						{
							tempC = Single.Parse(sdata, CultureInfo.InvariantCulture);
						}
						float tempF = 0f;
						
						if (responseData.TryGetValue("tempf", out sdata))
						{
							tempF = Single.Parse(sdata, CultureInfo.InvariantCulture);
						}

						TemperatureReceived(this, new TemperatureReceivedEventArgs(tempC, tempF));
					}
					break;
				// Each event is raised only when its own key is present; a reply with addr but no
				// name raises only MACAddressReceived.
				case Response.ResponseType.GetBluetoothInfo:
					if (MACAddressReceived != null)
					{
						//Fire MACADDRESS
						string macAddress;
						
						IDictionary<String, String> responseData = e.Response.Data;
						if (responseData.TryGetValue("addr", out macAddress))
						{
							MACAddressReceived(this, new MACAddressReceivedEventArgs(macAddress));
						}
					}
					if (BluetoothNameReceived != null)
					{
						//Fire Bluetooth Name
						string name;
						
						IDictionary<String, String> responseData = e.Response.Data;
						if (responseData.TryGetValue("name", out name))
						{
							string nameDecoded = SytavanUtilities.DecodeBase64SistrFriendly(name);
							BluetoothNameReceived(this, new BluetoothNameReceivedEventArgs(nameDecoded));
						}
						
					}
					break;
					
				case Response.ResponseType.GetFCBCRC:
					// Indexes crc directly, so the reply must carry that key or the dictionary
					// indexer throws.
					if (FCBCRCReceived != null)
					{
						FCBCRCReceived(this, new FCBCRCReceivedEventArgs(e.Response.Data["crc"]));
					}
					break;
					
				case Response.ResponseType.GetChassisID:
					if (ChassisIDReceived != null)
					{
						string chassisIDString;
						IDictionary<String, String> responseData = e.Response.Data;
						
						// A missing id gives 0; a present one is parsed with Int32.Parse under the
						// current culture.
						int chassisId = 0;
						if (responseData.TryGetValue("id", out chassisIDString))
							chassisId = Int32.Parse(chassisIDString);
						
						ChassisIDReceived(this, new ChassisIDReceivedEventArgs(chassisId));
					}
					break;
				// The mdlnum key becomes the model number, 0 when absent. The appver key is passed
				// on as the ST version, null when absent.
				case Response.ResponseType.FirmwareGetVersion:
					// Both model and firmware revision come back from firware version command
					IDictionary<String, String> versionResponseData = e.Response.Data;
					
					if (ModelReceived != null)
					{											
						string modelString;
						
						int modelNumber = 0;
						if (versionResponseData.TryGetValue ("mdlnum", out modelString))
							modelNumber = Int32.Parse(modelString);
						
						ModelReceived(this, new ModelReceivedEventArgs(modelNumber));
					}
					if (STVersionReceived != null)
					{
						string firmwareVersion;
						versionResponseData.TryGetValue("appver", out firmwareVersion);

						STVersionReceived(this, new FirmwareVersionEventArgs(firmwareVersion));
					}
					break;

				case Response.ResponseType.GetSKU:
					if (SKUReceived != null)
					{
						// Indexes sku directly, so the key must be present in the reply.
						string sku = e.Response.Data["sku"];

						SKUReceived(this, new SKUReceivedEventArgs(sku));
					}
					break;
				
				// Raises EnteredSoftSleep for any reply of type Sleep, without reading its data.
				case Response.ResponseType.Sleep:
					if (EnteredSoftSleep != null)
					{
						EnteredSoftSleep(this, System.EventArgs.Empty);
					}
					break;
				// Both battery reply types share this branch. It raises BatteryStateChanged only
				// when the reply has a state key, and passes the string on unparsed.
				case Response.ResponseType.GetBatteryInfo:
				case Response.ResponseType.GetBatteryVoltage:
					//BatteryStateChanged
					if (BatteryStateChanged != null)
					{
						string batteryState;
						
						IDictionary<string, string> responseData = e.Response.Data;
						if (responseData.TryGetValue("state", out batteryState))
							BatteryStateChanged(this, new BatteryStateChangedEventArgs(batteryState));
					}
					break;
			}

		}
		
		/// <summary>
		/// Used by OnReceivedAsyncMessage; does nothing when nobody is subscribed.
		/// </summary>
		private void SendBatteryStateChangedEvent(string newBatteryState)
		{
			if (BatteryStateChanged != null)
				BatteryStateChanged(this, new BatteryStateChangedEventArgs(newBatteryState));
		}
		
		/// <summary>
		/// Only AsyncPower messages are handled, and other async types are dropped. A power message
		/// without a state key raises nothing.
		/// </summary>
		private void OnReceivedAsyncMessage(object sender, ToyReceivedAsyncMessageEventArgs e)
		{
			if (e.AsyncMessage.Type == AsyncMessage.AsyncMessageType.AsyncPower)
			{
				string batteryState;
				//Battery state changed
				IDictionary<string, string> asyncMsgData = e.AsyncMessage.Data;
				if (asyncMsgData.TryGetValue("state", out batteryState))
					SendBatteryStateChangedEvent(batteryState);
					
			}
		}
	}
}
