using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Host;
using Sytavan;
using Sytavan.Bridge;
using Sytavan.Debug;
using UnityEngine;
using Xunit;

// The engine stand-in keeps one scene for the process, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Cars.Tests
{
	public class SdkTests
	{
		[Fact]
		public void SistrJobParsesATextAndBuildsItAgain()
		{
			Assert.Equal(0, Host.SdkJobs.Sistr(new[] { "c:driveheadingspeed(angle=90;speed=0.5;)" }));
			var parsed = SistrFactory.ParseSistr(SistrFactory.MakeCommandSistr("driveheadingspeed",
				new Dictionary<string, string> { { "angle", "90" }, { "speed", "0.5" } }));
			Assert.Equal('c', parsed.Type);
			Assert.Equal("driveheadingspeed", parsed.Name);
			Assert.Equal("0.5", parsed.DataDictionary["speed"]);
		}

		[Fact]
		public void ParseKeepsEqualSignsInValuesAndSkipsEmptyArguments()
		{
			// Only the first '=' splits name from value, so the value keeps its trailing '='; the
			// empty argument between ';;' is skipped, leaving name and x.
			var parsed = SistrFactory.ParseSistr("r:setname(name=QUI=;;x=1;)");
			Assert.Equal("QUI=", parsed.DataDictionary["name"]);
			Assert.Equal(2, parsed.DataDictionary.Count);
			// A text with no arguments parses to an empty dictionary, not null.
			Assert.Empty(SistrFactory.ParseSistr(SistrFactory.MakeSistr('b', "getbuildid")).DataDictionary);
		}

		[Theory]
		[InlineData(null)]
		[InlineData("c")]
		[InlineData("cx(a=1;)")]
		[InlineData("c:x(a=(1);)")]
		[InlineData("c:x(a=1;")]
		[InlineData("a:x(")]
		[InlineData("c:x(a;)")]
		public void MalformedTextGivesNull(string text)
		{
			// Null, a missing colon or parentheses, parentheses in a value, an unclosed list and
			// an argument without '=' all give null instead of throwing.
			Assert.Null(SistrFactory.ParseSistr(text));
		}

		[Fact]
		public void ManualSistrCarriesTheBytesAsHex()
		{
			// The bytes 1 and 255 come back as dash-separated upper-case hex under data.
			var parsed = SistrFactory.ParseSistr(SistrFactory.MakeManualSistr(2, 7, new byte[] { 1, 255 }));
			Assert.Equal("raw", parsed.Name);
			Assert.Equal("01-FF", parsed.DataDictionary["data"]);
		}

		[Theory]
		[InlineData("LM-1234", ToyType.LMQ)]
		[InlineData("bb-8A2C", ToyType.BB8)]
		[InlineData("Q5-77", ToyType.R2Q5)]
		[InlineData("LM-", ToyType.None)]
		[InlineData("XX-1234", ToyType.None)]
		public void ToyTypeComesFromTheNamePrefix(string name, ToyType type)
		{
			// Matching ignores case; a bare prefix with nothing after it, or an unknown prefix,
			// gives None.
			Assert.Equal(type, Toy.TypeFromName(name));
		}
	
		private static List<string> Commands(Action act)
		{
			var mark = CoreStub.Count;
			act();
			EngineLoop.Frames(3);
			return CoreStub.Received(mark);
		}

		[Fact]
		public void BridgeDeliversToyMessagesOnTheNextFrameAndNotWhilePaused()
		{
			Assert.Equal(0, SdkJobs.Bridge(new string[0]));
			Assert.Equal(-1, NativeBridge.SendSistr("b:getbuildid()"));
		}

		[Theory]
		[InlineData(null, "LM-", 0)]
		[InlineData("GB-9E77", "GB-", 0)]
		[InlineData(null, "XX-", 1)]
		public void ConnectJobTakesTheToyKindItsPrefixNames(string toyName, string prefix, int exit)
		{
			// With no name, LM- connects; a GB- name with its own prefix connects; XX- names no
			// toy kind, so the job exits with 1.
			NativeEnvironment.Set("CARS_TOY_NAME", toyName);
			try
			{
				Assert.Equal(exit, SdkJobs.Connect(new[] { prefix }));
			}
			finally
			{
				NativeEnvironment.Set("CARS_TOY_NAME", null);
			}
		}

		[Fact]
		public void ConnectFindsTheCarByItsPrefixAndPutsItAwayOnPurpose()
		{
			var car = SdkJobs.ConnectCar("LM-");
			Assert.Equal("LM-1A2B", car.Name);
			Assert.Equal(ToyState.Connected, car.State);
			ToyPutAwayEventArgs putAway = null;
			EventHandler<ToyPutAwayEventArgs> onPutAway = (s, e) => putAway = e;
			ToyBox.Instance.ToyPutAway += onPutAway;
			// Passing false marks the put-away as on purpose, so the event must report it as not
			// accidental.
			ToyBox.Instance.PutAway(car, false);
			EngineLoop.Frames(2);
			ToyBox.Instance.ToyPutAway -= onPutAway;
			Assert.False(putAway.Accidental);
			Assert.Equal(ToyState.Disconnected, car.State);
		}

		[Fact]
		public void ALostLinkIsAnAccidentalPutAwayAndAnotherPrefixFindsNoCar()
		{
			var car = SdkJobs.ConnectCar();
			ToyPutAwayEventArgs putAway = null;
			EventHandler<ToyPutAwayEventArgs> onPutAway = (s, e) => putAway = e;
			ToyBox.Instance.ToyPutAway += onPutAway;
			// A dropped link puts the car away without a request, which the event reports as
			// accidental.
			CoreStub.Push("drop");
			EngineLoop.Frames(2);
			ToyBox.Instance.ToyPutAway -= onPutAway;
			Assert.True(putAway.Accidental);
			// No car answers to BB-, so ConnectCar returns null.
			Assert.Null(SdkJobs.ConnectCar("BB-"));
		}

		[Theory]
		[InlineData("connect", "ToyFailedToConnect")]
		[InlineData("corrupt", "ToyCorrupt")]
		public void ACarThatCannotConnectSaysWhy(string fail, string expected)
		{
			SdkJobs.StartScene();
			var events = new List<string>();
			EventHandler<ToyFailedToConnectEventArgs> failed = (s, e) => events.Add("ToyFailedToConnect");
			EventHandler<ToyCorruptEventArgs> corrupt = (s, e) => events.Add("ToyCorrupt");
			ToyBox.Instance.ToyFailedToConnect += failed;
			ToyBox.Instance.ToyCorrupt += corrupt;
			CoreStub.Set("fail", fail);
			ToyBox.Instance.SetFilter(new NamePrefixToyFilter(new[] { "LM-" }));
			// Takes the first toy found and stops looking, so exactly one connection is tried and
			// one failure event is expected.
			ToyBox.Instance.LookForToys((name, rssi) =>
			{
				ToyBox.Instance.StopLookingForToys();
				return true;
			}, 0f);
			EngineLoop.Frames(3);
			ToyBox.Instance.ToyFailedToConnect -= failed;
			ToyBox.Instance.ToyCorrupt -= corrupt;
			Assert.Equal(new[] { expected }, events);
		}

		[Fact]
		public void DrivingSendsTheCommandsTheCarTakes()
		{
			var car = SdkJobs.ConnectCar();
			var sent = Commands(() =>
			{
				car.Roll(90f, 0.5f);
				// A right power of 1.5 is sent as 1, and Roll adds boost and drift of 0.
				car.DriveWithRawMotors(RawMotorMode.Forward, 0.8f, RawMotorMode.Reverse, 1.5f);
				car.DriveAckermann(-20f, 0.6f);
				car.ResetYaw();
			});
			Assert.Equal(new[] { "c:driveheadingspeed(angle=90;speed=0.5;boost=0;drift=0;)",
				"c:rawmotor(lmode=forward;rmode=reverse;lpower=0.8;rpower=1;)",
				"c:setackermannsteeringparameters(angle=-20;speed=0.6;)", "c:resetyaw()" }, sent);
		}

		[Fact]
		public void OnAPhoneInGermanTheCarStillGetsAndGivesDecimalPoints()
		{
			var culture = CultureInfo.CurrentCulture;
			// German writes decimals with a comma, yet commands sent and sensor values parsed must
			// still use a dot.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				var car = SdkJobs.ConnectCar();
				LocatorSensorData locator = null;
				car.SensorControl.SensorDataReceieved += (s, e) => locator = e.GetSensorData<LocatorSensorData>();
				var sent = Commands(() =>
				{
					car.Roll(90f, 0.5f);
					car.DriveWithRawMotors(RawMotorMode.Forward, 0.8f, RawMotorMode.Reverse, 0.25f);
					car.SensorControl.EnableSensor(SensorControl.SensorDataType.Locator);
				});
				Commands(() => CoreStub.Push("sensor", "loc=1.5,-2;"));
				Assert.Equal(new[] { "c:driveheadingspeed(angle=90;speed=0.5;boost=0;drift=0;)", "c:rawmotor(lmode=forward;rmode=reverse;lpower=0.8;rpower=0.25;)" }, sent.Take(2));
				Assert.Equal(1.5f, locator.X);
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
			}
		}

		[Fact]
		public void LightsJobSetsTheCarsLights()
		{
			Assert.Equal(0, SdkJobs.Lights(new string[0]));
			Assert.Equal("0.5", CoreStub.Get("taillights.enable"));
			Assert.Equal("0", CoreStub.Get("enableidle.enable"));
		}

		[Fact]
		public void AnUploadedBundleBecomesTheAnimationVersion()
		{
			var car = SdkJobs.ConnectCar();
			var bundle = System.IO.Path.Combine(Application.temporaryCachePath, "bundle.bin");
			System.IO.File.WriteAllBytes(bundle, new byte[] { 1, 2, 3 });
			uint version = 0;
			var done = 0;
			car.UploadAnimationBundleComplete += (s, e) => done++;
			car.ExecuteAnimationBundleComplete += (s, e) => done++;
			car.AnimationVersionReceived += (s, e) => version = e.VersionCRC;
			Commands(() =>
			{
				car.UploadAnimationBundle(bundle, 2);
				car.ExecuteAnimationProfile(7);
				car.GetAnimationVersion();
			});
			// Upload and execute each raise their completion event once.
			Assert.Equal(2, done);
			Assert.Equal(uint.Parse(CoreStub.Get("animationcrc")), version);
			Assert.NotEqual(0u, version);
		}

		[Fact]
		public void AudioVolumeAndCrcComeBackFromTheCar()
		{
			var car = SdkJobs.ConnectCar();
			float volume = -1;
			uint crc = 0;
			car.VolumeReceived += (s, e) => volume = e.Volume;
			car.AudioCRCReceived += (s, e) => crc = e.AudioCRC;
			var sent = Commands(() =>
			{
				car.Volume = 0.5f;
				car.RequestVolume();
				car.SetAudioCRC(4000000000u);
				car.RequestAudioCRC();
			});
			// Half of the 0 to 255 range is 127.5, which is sent as 127 and read back as 127/255.
			Assert.Equal("c:setaudiovol(vol=127;)", sent[0]);
			Assert.Equal(127f / 255f, volume);
			// 4000000000 is above int.MaxValue, so the CRC must stay unsigned in both directions.
			Assert.Equal(4000000000u, crc);
		}

		[Fact]
		public void NotificationsArriveOnlyOnceTurnedOnAndSensorDataIsTyped()
		{
			var car = SdkJobs.ConnectCar();
			var touched = new List<CapacitiveTouchLocation>();
			var maneuvers = new List<ManeuverID>();
			LocatorSensorData locator = null;
			car.CapacitiveTouchReceived += (s, e) => touched.Add(e.Location);
			car.ManeuverDetected += (s, e) => maneuvers.Add(e.ManeuverId);
			car.SensorControl.SensorDataReceieved += (s, e) => locator = e.GetSensorData<LocatorSensorData>();
			// Before touch is turned on, a pushed touch is not delivered.
			Assert.False(CoreStub.Push("captouch", "hood"));
			Commands(() =>
			{
				car.EnableCapacitiveTouch(true);
				car.SubscribeManeuverAsyncNotification(new[] { new ManeuverConfigData { ManeuverID = ManeuverID.TurnLeft } });
				car.SensorControl.EnableSensor(SensorControl.SensorDataType.Locator);
			});
			// Only TurnLeft is subscribed, so another maneuver is not delivered.
			Assert.False(CoreStub.Push("maneuver", "donutright"));
			Commands(() =>
			{
				CoreStub.Push("captouch", "ldoor");
				CoreStub.Push("maneuver", "turnleft");
				CoreStub.Push("sensor", "loc=1.5,-2;");
			});
			// ldoor maps to LeftDoor, and loc=1.5,-2 gives a Y of -2.
			Assert.Equal(new[] { CapacitiveTouchLocation.LeftDoor }, touched);
			Assert.Equal(new[] { ManeuverID.TurnLeft }, maneuvers);
			Assert.Equal(-2f, locator.Y);
		}

		[Fact]
		public void StatusJobRaisesAnEventForEachRequest()
		{
			Assert.Equal(0, SdkJobs.Status(new string[0]));
		}

		[Fact]
		public void VersionsAndChargingStateAreReadFromTheReplies()
		{
			var car = SdkJobs.ConnectCar();
			// With stversion set to 2.5.9, the St event reports 5 and 9; the Nordic reply gives
			// 3.12 and is raised first.
			CoreStub.Set("stversion", "2.5.9");
			CoreStub.Set("batterystate", "charging");
			var versions = new List<string>();
			var pluggedIn = new List<bool>();
			car.NordicVersionReceived += (s, e) => versions.Add(e.Major + "." + e.Minor);
			car.StVersionReceived += (s, e) => versions.Add(e.Major + "." + e.Minor);
			car.PluggedInStateReceived += (s, e) => pluggedIn.Add(e.PluggedIn);
			Commands(() =>
			{
				car.GetNordicVersion();
				car.GetStVersion();
				car.RequestBatteryState();
			});
			Assert.Equal(new[] { "3.12", "5.9" }, versions);
			Assert.Equal(new[] { true }, pluggedIn);
		}

		[Theory]
		[InlineData(PowerOptions.SleepWhileCharging | PowerOptions.DoubleTapToWake, LMQPowerOptions.SleepWhileCharging | LMQPowerOptions.DoubleTapToWake)]
		[InlineData(PowerOptions.None, LMQPowerOptions.None)]
		public void PowerOptionsComeBackAsTheyWereSet(PowerOptions set, LMQPowerOptions expected)
		{
			var car = SdkJobs.ConnectCar();
			LMQPowerOptions? received = null;
			car.PowerOptionsReceived += (s, e) => received = e.PowerOption;
			Commands(() =>
			{
				car.SetPowerOptions(set);
				car.GetPowerOptions();
			});
			// Combined flags and None both come back as the matching LMQPowerOptions value.
			Assert.Equal(expected, received);
		}

		[Fact]
		public void LogLevelsTurnTheNativeLogsOnAndOffAndTheSsidComesFromTheSetting()
		{
			Assert.Equal(0, SdkJobs.Logging(new string[0]));
			// After the job, native logs are off; LowLevel turns them on and Off turns them off
			// again.
			Assert.Equal("off", CoreStub.Get("logs"));
			DLog.MinLogLevel = DLog.LogLevel.LowLevel;
			Assert.Equal("on", CoreStub.Get("logs"));
			DLog.MinLogLevel = DLog.LogLevel.Off;
			// The SSID is returned in quotes, taken from CARS_WIFI_SSID when set and HomeNetwork
			// otherwise.
			Assert.Equal("\"" + (Environment.GetEnvironmentVariable("CARS_WIFI_SSID") ?? "HomeNetwork") + "\"", WifiHelper.GetWifiSSID());
		}

		[Fact]
		public void ABadReplyTextRaisesNothing()
		{
			var car = SdkJobs.ConnectCar();
			var raised = 0;
			car.BatteryPercentageReceived += (s, e) => raised++;
			// A reply missing its closing parenthesis raises no battery event and logs no engine
			// error.
			Commands(() => CoreStub.Push("text", "r:getbattpercent(val=50;"));
			Assert.Equal(0, raised);
			Assert.Empty(EngineLoop.Errors);
		}
	}
}
