/*
 * Drives a toy through SistrFactory command strings sent with the base SendSistr, and turns parsed
 * replies and async messages into typed events. The only local state is the boost flag. StartBoost
 * and StopBoost send nothing and only set it, and every later Roll, including StopRoll, carries it
 * in the drive command. Request methods only send; results arrive through the base
 * ReceivedResponse and ReceivedAsyncMessage events, which the constructor routes to two private
 * handlers that switch on message type. Aiming sends no light command: it raises events and, on
 * stop, may reset yaw.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Sytavan.Bridge;
using Sytavan.Debug;
using Sytavan.Util;

namespace Sytavan
{
	public abstract class SytavanV2AbstractToy : Toy, 
		IBoostable, IRollDrivable, IAimable,
		IPingable, ITemperatureReadable,
		IMACAddressReadable, 
		IModelReadable, 
		IStatsIDReadable, 
		ICollisionReportable, 
		INordicVersionReadable, IPendingUpdatesReadable, 
		ISoftSleepCapable, IBatteryStateChangeReporter
	{
		#region Properties

		/// <summary>
		/// Roll reads this on every call. Only StartBoost and StopBoost set it, and it starts
		/// false.
		/// </summary>
		private bool boost;
		
		#endregion

		#region IAimable

		public event EventHandler<System.EventArgs> StartedAiming;
		public event EventHandler<System.EventArgs> StoppedAiming;
		
		#endregion

		#region IMACAddressReadable

		public event EventHandler<MACAddressReceivedEventArgs> MACAddressReceived;
		
		#endregion

		#region ITemperatureReadable

		public event EventHandler<TemperatureReceivedEventArgs> TemperatureReceived;
		
		#endregion

		#region IModelReadable

		public event EventHandler<ModelReceivedEventArgs> ModelReceived;
		
		#endregion

		#region IStatsIDReadable

		public event EventHandler<StatsIDReceivedEventArgs> StatsIDReceived;
		
		#endregion

		#region ICollisionReportable

		public event EventHandler<System.EventArgs> CollisionDetected;
		
		#endregion

		#region INordicVersionReadable

		public event EventHandler<FirmwareVersionEventArgs> NordicVersionReceived;
		public event EventHandler<PendingUpdatesEventArgs> PendingUpdateFlagsReceived;

		#endregion

		#region ISoftSleepCapable

		public event EventHandler<System.EventArgs> EnteredSoftSleep;
		
		#endregion

		#region IBatteryStateChangeReporter

		public event EventHandler<BatteryStateChangedEventArgs> BatteryStateChanged;

		#endregion

		#region IBluetoothNameReadable/Writeable

		public event EventHandler<BluetoothNameReceivedEventArgs> BluetoothNameReceived;

		#endregion

		#region Constructor

		public SytavanV2AbstractToy(IntPtr nativeToy, string discoveryString)
			: base(nativeToy, discoveryString)
		{
			ReceivedResponse += SytavanV2AbstractToy_ReceivedResponse;
			ReceivedAsyncMessage += SytavanV2AbstractToy_ReceivedAsync;
		}
		
		#endregion

		#region Methods

		/// <summary>
		/// Numbers use the invariant culture's format, so a heading like 90.5 always goes out with a
		/// dot decimal separator.
		/// </summary>
		public virtual void Roll(float heading, float speed)
		{
			// Boost goes out as 1 or 0 from the current flag. Example: after StartBoost, Roll(45f,
			// 0.8f) sends heading 45, speed 0.8 and boost 1.
			var sistrParams = new Dictionary<string, string>()
			{
				{ "heading", heading.ToString(CultureInfo.InvariantCulture) },
				{ "speed", speed.ToString(CultureInfo.InvariantCulture) },
				{ "boost", (boost ? "1" : "0") },
			};
			var sistrStr = SistrFactory.MakeCommandSistr("driveheadingspeed", sistrParams);
			SendSistr(sistrStr);
		}
		/// <summary>
		/// Calls the virtual Roll with speed 0, so an override of Roll also handles stops, and the
		/// current boost flag still goes out.
		/// </summary>
		public void StopRoll(float heading)
		{
			Roll(heading, 0.0f);
		}

		#endregion

		#region IBoostable

		/// <summary>
		/// Takes effect at the next Roll; until then the last drive command sent keeps its old
		/// boost value.
		/// </summary>
		public void StartBoost()
		{
			boost = true;
		}
		
		public void StopBoost()
		{
			boost = false;
		}

		#endregion

		#region IRotatable
		
		/// <summary>
		/// Sends the aim command with the heading only; no speed is included.
		/// </summary>
		public virtual void RotateAim(float heading)
		{
			var sistrParams = new Dictionary<string, string>()
			{
				{ "heading", heading.ToString(CultureInfo.InvariantCulture) },
			};
			var sistrStr = SistrFactory.MakeCommandSistr("aim", sistrParams);
			SendSistr(sistrStr);
		}

		/// <summary>
		/// Only raises StartedAiming; no command is sent to the toy.
		/// </summary>
		public void StartAiming()
		{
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
		/// Raises StoppedAiming and, when resetHeading is true, sends resetyaw afterwards. The
		/// parameterless overload passes true.
		/// </summary>
		public void StopAiming(bool resetHeading)
		{
			if (StoppedAiming != null)
			{
				StoppedAiming(this, System.EventArgs.Empty);
			}

			if (resetHeading)
			{
				ResetYaw();
			}
		}

		#endregion
		
		#region IMACAddressReadable

		public void RequestMACAddress()
		{
			var sistrString = SistrFactory.MakeCommandSistr("getmacaddr", null);
			SendSistr(sistrString);
		}
		
		#endregion

		#region IModelReadable

		public void RequestModel()
		{
			var sistrString = SistrFactory.MakeCommandSistr("getmodelnumber", null);
			SendSistr(sistrString);
		}

		#endregion

		#region ITemperatureReadable

		public void RequestTemperatureReading()
		{
			var sistrString = SistrFactory.MakeCommandSistr("gettemp", null);
			SendSistr(sistrString);
		}

		#endregion

		#region IStatsIDReadable

		public void RequestStatsID()
		{
			var sistrString = SistrFactory.MakeCommandSistr("getstatsid", null);
			
			SendSistr(sistrString);
		}

		#endregion

		#region INordicVersionReadable
		
		/// <summary>
		/// Sends fwgetversmainapp; the handler's FirmwareGetVersion case reads the vers key for
		/// NordicVersionReceived.
		/// </summary>
		public void RequestNordicVersion()
		{
			var sistrString = SistrFactory.MakeCommandSistr("fwgetversmainapp", null);
			
			SendSistr(sistrString);
		}

		#endregion

		#region IPingable

		public void Ping()
		{
			var sistrString = SistrFactory.MakeCommandSistr("echo", null);
			
			SendSistr(sistrString);
		}

		#endregion

		#region ICollisionReportable

		/// <summary>
		/// Sends cfgcoldet with a fixed set of six values; DisableCollisionDetection sends the same
		/// keys, all set to 0. Collisions are reported as async messages that raise
		/// CollisionDetected.
		/// </summary>
		public void EnableCollisionDetection()
		{
			
			var sistrParams = new Dictionary<string, string>()
			{
				{ "meth", 1.ToString() },
				{ "xth", 200.ToString() },
				{ "xsp", 0.ToString() },
				{ "yth", 125.ToString() },
				{ "ysp", 0.ToString() },
				{ "dt", 100.ToString() },
			};
			var sistrStr = SistrFactory.MakeCommandSistr("cfgcoldet", sistrParams);
			
			SendSistr(sistrStr);
		}
		
		public void DisableCollisionDetection()
		{
			var sistrParams = new Dictionary<string, string>()
			{
				{ "meth", "0" },
				{ "xth", "0" },
				{ "xsp", "0" },
				{ "yth", "0" },
				{ "ysp", "0" },
				{ "dt", "0" },
			};
			var sistrStr = SistrFactory.MakeCommandSistr("cfgcoldet", sistrParams);
			
			SendSistr(sistrStr);
		}

		#endregion

		#region IPendingUpdatesReadable

		/// <summary>
		/// The reply's flg text is split into a string array for PendingUpdateFlagsReceived by the
		/// response handler.
		/// </summary>
		public void RequestPendingUpdateFlags()
		{
			var sistrString = SistrFactory.MakeCommandSistr("getpendingupdates", null);
			
			SendSistr(sistrString);
		}

		#endregion

		#region ISoftSleepCapable

		public void EnterSoftSleep()
		{
			var sistrString = SistrFactory.MakeCommandSistr("entersoftsleep", null);
			SendSistr(sistrString);
		}

		#endregion

		#region IBatteryStateChangeReporter

		public void RequestBatteryState()
		{
			var sistrStr = SistrFactory.MakeCommandSistr("getbattstate", null);
			SendSistr(sistrStr);
		}
		
		#endregion
		
		#region Private Methods

		private void ResetYaw()
		{
			var sistrStr = SistrFactory.MakeCommandSistr("resetyaw", null);
			
			SendSistr(sistrStr);
		}

		#endregion
		

		#region IBatteryStateChangeReporter

		/// <summary>
		/// Sends enablebattstatenotify with enable 1 or 0. Changes then arrive as
		/// BatteryStateChanged async messages, handled in SytavanV2AbstractToy_ReceivedAsync.
		/// </summary>
		public void EnableAsyncBatteryStateChangeNotification(bool enable)
		{
			var sistrParams = new Dictionary<string, string>()
			{
				{ "enable", (enable ? "1" : "0") },
			};
			var sistrString = SistrFactory.MakeCommandSistr("enablebattstatenotify", sistrParams);
			
			SendSistr(sistrString);
		}

		#endregion
		
		#region IBluetoothNameReadable/Writeable

		/// <summary>
		/// Encodes the name with EncodeBase64SistrFriendly, and the GetBluetoothName case decodes
		/// it with the matching call, so callers see plain text.
		/// </summary>
		public void SetBluetoothName(string name)
		{
			string encodedName = SytavanUtilities.EncodeBase64SistrFriendly(name);
			var sistrParams = new Dictionary<string, string>()
			{
				{ "name", encodedName },
			};
			var sistrString = SistrFactory.MakeCommandSistr("setbluetoothname", sistrParams);
			
			SendSistr(sistrString);
		}
		public void GetBluetoothName()
		{
			var sistrString = SistrFactory.MakeCommandSistr("getbluetoothname", null);
			
			SendSistr(sistrString);
		}
		#endregion

		#region Private Handlers

		/// <summary>
		/// Reads the reply data once and then switches on type. Each case checks for subscribers
		/// before parsing, and unlisted types are ignored.
		/// </summary>
		private void SytavanV2AbstractToy_ReceivedResponse(object sender, ToyReceivedResponseEventArgs e)
		{
			IDictionary<String, String> responseData = e.Response.Data;
			
			switch (e.Response.Type)
			{
			case Response.ResponseType.GetMACAddress: 
				if (MACAddressReceived != null)
				{
					// Indexes addr directly, so a reply without it throws from the dictionary
					// indexer.
					MACAddressReceived(this, new MACAddressReceivedEventArgs(e.Response.Data["addr"]));
				}
				break;
				
			case Response.ResponseType.GetTemperature:
				if (TemperatureReceived != null) {
					// Both tempc and tempf must be present. Each is parsed with the invariant
					// culture, so 21.5 reads the same in every locale.
					float tempC = Single.Parse(e.Response.Data["tempc"], CultureInfo.InvariantCulture);
					float tempF = Single.Parse(e.Response.Data["tempf"], CultureInfo.InvariantCulture);
					
					TemperatureReceived (this, new TemperatureReceivedEventArgs(tempC, tempF));
				}
				break;
				
			case Response.ResponseType.GetModelNumber:
				if (ModelReceived != null)
				{
					string modelString;
					// A missing or non-numeric mdlnum leaves the model at 0, since TryParse fails
					// on null or text: abc gives 0, while 12 gives 12.
					responseData.TryGetValue("mdlnum", out modelString);
					
					int modelNumber = 0;
					Int32.TryParse(modelString, out modelNumber);
					
					ModelReceived(this, new ModelReceivedEventArgs(modelNumber));
				}
				break;
			case Response.ResponseType.GetStatsId:
				if (StatsIDReceived != null)
				{
					
					string statsID = "0";
			
					responseData.TryGetValue("id", out statsID);

					StatsIDReceived(this, new StatsIDReceivedEventArgs(statsID));
				}
				break;
				
			case Response.ResponseType.FirmwareGetVersion:
				if (NordicVersionReceived != null)
				{
					string versionString;
					// Reads the vers key; when it is absent the event carries null.
					responseData.TryGetValue("vers", out versionString);
					
					NordicVersionReceived(this, new FirmwareVersionEventArgs(versionString));
				}
				break;

			case Response.ResponseType.GetPendingUpdates:
				if (PendingUpdateFlagsReceived != null)
				{
					string statusString;
					string[] statusElements = new string[0];
					// Without flg the event gets an empty array. With flg the text is split on
					// commas, so 1,0,1 gives three entries and an empty string gives one empty
					// entry.
					if (responseData.TryGetValue("flg", out statusString))
					{
						statusElements = statusString.Split(',');
					}

					PendingUpdateFlagsReceived(this, new PendingUpdatesEventArgs(statusElements));
				}
				break;
			
			case Response.ResponseType.EnterSoftSleep:
				if (EnteredSoftSleep != null)
				{
					EnteredSoftSleep(this, System.EventArgs.Empty);
				}
				break;

			case Response.ResponseType.GetBatteryState:
				string batteryState;
				
				// The subscriber check runs first, so the lookup happens only when someone
				// listens; a reply without state raises nothing.
				if((BatteryStateChanged != null) &&
					responseData.TryGetValue("state", out batteryState))
				{
					BatteryStateChanged(this, new BatteryStateChangedEventArgs(batteryState));
				}
				break;

			case Response.ResponseType.GetBluetoothName:
				if (BluetoothNameReceived != null)
				{
					// Raises BluetoothNameReceived only when name is present, and passes the
					// decoded text.
					if (e.Response.Data.ContainsKey("name"))
					{
						//Fire Bluetooth Name
						string name;
						if (responseData.TryGetValue("name", out name))
						{
							string nameDecoded = SytavanUtilities.DecodeBase64SistrFriendly(name);
							BluetoothNameReceived(this, new BluetoothNameReceivedEventArgs(nameDecoded));
						}
					}
				}
				break;
			}
		}

		/// <summary>
		/// Handles collision and battery-state async messages and ignores other types. A collision
		/// carries no data; a battery change needs a state key.
		/// </summary>
		private void SytavanV2AbstractToy_ReceivedAsync(object sender, ToyReceivedAsyncMessageEventArgs e)
		{

			switch (e.AsyncMessage.Type)
			{
			case AsyncMessage.AsyncMessageType.CollisionDetected:
				if (CollisionDetected != null)
				{
					CollisionDetected(this, System.EventArgs.Empty);
				}
				break;
				
			case AsyncMessage.AsyncMessageType.BatteryStateChanged:
				if (BatteryStateChanged != null)
				{
					IDictionary<string, string> data = e.AsyncMessage.Data;
					string batteryState;
					if(data.TryGetValue("state", out batteryState))
					{
						BatteryStateChanged(this, new BatteryStateChangedEventArgs(batteryState));
					}
				}
				break;
			}			
		}
		#endregion

	}
}
