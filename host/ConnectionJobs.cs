/*
 * Host jobs that build the app's connection scene, drive a car through CoreStub and EngineLoop,
 * print what the app hears, and return 0 when their final check holds. Each job starts from
 * BuildApp, and all but AppConnect call Connect, which asks the toy box for a car named LM- and
 * runs frames until the adapter reports a connected state. Jobs add components to inactive objects
 * and activate them once all are added. Several keep CoreStub.Count as a mark so that later checks
 * start from that point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AssemblyCSharp;
using Cars.Connection;
using Cars.Connection.Strategies;
using Cars.Sensors;
using Cars.Sensors.DataProviders;
using Cars.ToyAdapter;
using Cars.ToyData;
using ModulePresentationV2;
using Sytavan;
using UnityEngine;
using UnityEngine.Events;
using static Host.SceneBuilder;

namespace Host
{
	/// <summary>The app and the car: finding and connecting it, its commands and replies, its data
	/// and sensors (Cars.Connection, Cars.ToyAdapter, Cars.ToyData, Cars.Sensors).</summary>
	public static class ConnectionJobs
	{
		/// <summary>
		/// Each job pairs a name and description with the method that runs it; the bracketed word
		/// in the appconnect description is the one argument AppConnect reads.
		/// </summary>
		public static IEnumerable<Job> All
		{
			get
			{
				yield return new Job("appconnect", "[closest]  the app finds the car by name, or the closest one, connects it and loses it", AppConnect);
				yield return new Job("connectionevents", "the scene hears of the car and of the phone's Bluetooth", ConnectionEvents);
				yield return new Job("appcommands", "the app's commands reach the car and its replies come back", AppCommands);
				yield return new Job("toydata", "the app collects the car's versions, address, language and Wi-Fi login", ToyData);
				yield return new Job("battery", "the car's battery level and charger", Battery);
				yield return new Job("captouch", "touching the car is ignored while it drives; the drive screen closes after the car is put away", CapTouch);
				yield return new Job("sensordata", "position, speed, heading and acceleration from the car's sensors", SensorData);
			}
		}

		/// <summary>The app's scene: the toy box and toy adapters and the connection controller, as
		/// the app's first scene holds them.</summary>
		public static LMQToyAdapterContainerBehaviour BuildApp()
		{
			SdkJobs.StartScene();
			// Components are added to an inactive object, so none of them wakes until SetActive
			// below, after the toy box container already exists for the adapter that is given it.
			var app = Inactive("App");
			Add<ToyBoxAdapterSingleton>(app);
			var toyBox = Add<ToyBoxAdapterContainerBehaviour>(app);
			Add<LMQToyAdapterBehaviour>(app, "_toyBoxAdapterContainer", toyBox);
			var car = Add<LMQToyAdapterContainerBehaviour>(app);
			Add<ConnectionControllerContainerBehaviour>(app);
			Add<BluetoothStatusProviderBehaviour>(app);
			app.SetActive(true);
			return car;
		}

		/// <summary>Looks for the car by its name prefix and runs frames until it is connected (or
		/// linked, after its handshake).</summary>
		public static bool Connect(LMQToyAdapterContainerBehaviour car)
		{
			UnityEngine.Object.FindObjectOfType<ToyBoxAdapterContainerBehaviour>().LookForToys("LM-");
			// Only AppCommands stops when this returns false; the other jobs go on and let their
			// final checks fail.
			return EngineLoop.RunUntil(() => car.State == ToyState.Connected || car.State == ToyState.Handshook || car.State == ToyState.ProtocolRevalidated, 2f);
		}

		public static void Print(string line)
		{
			Console.WriteLine("  " + line);
		}

		public static int AppConnect(string[] args)
		{
			BuildApp();
			var toyBox = UnityEngine.Object.FindObjectOfType<ToyBoxAdapterContainerBehaviour>();
			var events = new List<string>();
			// Connecting, ready and put-away events are recorded in order; failures and corrupt
			// toys are only printed, so they never count in the final check.
			toyBox.Connecting += (s, e) => events.Add("Connecting " + e.String);
			toyBox.ToyReady += (s, e) => events.Add("ToyReady " + e.Toy.Name);
			toyBox.ToyPutAway += (s, e) => events.Add("ToyPutAway " + e.Toy.Name + (e.Accidental ? " (accidental)" : " (on purpose)"));
			toyBox.ToyFailedToConnect += (s, e) => Print("ToyFailedToConnect " + e.Toy.Name);
			toyBox.ToyCorrupt += (s, e) => Print("ToyCorrupt " + e.Toy.Name);
			// These printers are subscribed after the recorders above, so when an event fires,
			// events.Last() is the entry just added for it.
			toyBox.ToyReady += (s, e) => Print(events.Last());
			toyBox.Connecting += (s, e) => Print(events.Last());
			toyBox.ToyPutAway += (s, e) => Print(events.Last());
			// With the argument closest, a ClosestToyConnectionStrategy picks the car; otherwise
			// the toy box looks by the LM- name prefix.
			if (args.Length > 0 && args[0] == "closest")
			{
				var strategy = Add<ClosestToyConnectionStrategy>(Inactive("Strategy"));
				strategy.gameObject.SetActive(true);
				Console.WriteLine("looking for the closest car");
				toyBox.LookForToys(strategy);
				// At most 40 rounds of one advertisement plus 0.1 s of running, about 4 s, ending
				// at the first recorded event.
				for (var i = 0; i < 40 && events.Count == 0; i++)
				{
					CoreStub.Push("advertise");
					EngineLoop.RunFor(0.1f);
				}
				Console.WriteLine(events.Count == 0 ? "  no car found after {0:F1} s" : "  connecting after {0:F1} s", Time.realtimeSinceStartup);
			}
			else
			{
				Console.WriteLine("looking for a car named LM-...");
				toyBox.LookForToys("LM-");
			}
			EngineLoop.Frames(3);
			Console.WriteLine("last connected car: " + toyBox.LastConnectedToyName);
			var car = UnityEngine.Object.FindObjectOfType<LMQToyAdapterContainerBehaviour>();
			Console.WriteLine("the app puts the car away");
			// The car is put away on purpose and reconnected by the name the toy box kept; the
			// final check needs that reconnection as the second ToyReady.
			car.Disconnect();
			EngineLoop.Frames(3);
			Console.WriteLine("the app connects it again by name");
			toyBox.ConnectByName(toyBox.LastConnectedToyName);
			EngineLoop.Frames(3);
			Console.WriteLine("the car drives out of range");
			// The dropped link must be the last event and must be reported as accidental, with
			// ToyReady recorded exactly twice.
			CoreStub.Push("drop");
			EngineLoop.Frames(3);
			return events.Count(e => e.StartsWith("ToyReady")) == 2 && events.Last().EndsWith("(accidental)") ? 0 : 1;
		}

		public static int ConnectionEvents(string[] args)
		{
			var car = BuildApp();
			var scene = Inactive("ConnectionScene");
			// The four UnityEvents are given here so the listeners below have something to attach
			// to; the 2 s disconnect timeout is shorter than the 3 s run after the drop, so
			// OnToyDisconnected's printed time can be set against the drop time.
			var connectionEvent = Add<ToyConnectionEvent>(scene, "_bluetoothDisconnectTimeoutSeconds", 2f,
				"OnToyConnected", new UnityEvent(), "OnToyDisconnected", new UnityEvent(), "OnBluetoothEnabled", new UnityEvent(), "OnBluetoothDisabled", new UnityEvent());
			connectionEvent.OnToyConnected.AddListener(() => Print("OnToyConnected"));
			connectionEvent.OnToyDisconnected.AddListener(() => Print("OnToyDisconnected at " + Time.realtimeSinceStartup.ToString("F1") + " s"));
			connectionEvent.OnBluetoothEnabled.AddListener(() => Print("OnBluetoothEnabled"));
			connectionEvent.OnBluetoothDisabled.AddListener(() => Print("OnBluetoothDisabled"));
			var controller = UnityEngine.Object.FindObjectOfType<ConnectionControllerContainerBehaviour>();
			var reports = new List<string>();
			foreach (var monitor in new AbstractMonitorBehaviour[] {
				Add<OnRobotConnectingMonitorBehaviour>(scene, "_connectionControllerContainer", controller),
				Add<OnRobotConnectedMonitorBehaviour>(scene, "_connectionContainerBehaviour", controller),
				Add<OnRobotDisconnectedMonitorBehaviour>(scene, "_connectionContainerBehaviour", controller) })
			{
				// name is declared inside the loop, so each handler prints its own monitor's type.
				var name = monitor.GetType().Name;
				monitor.Reported += (s, e) => { reports.Add(name); Print(name + " reported"); };
			}
			scene.SetActive(true);
			EngineLoop.Frames(2);
			Console.WriteLine("the car connects");
			Connect(car);
			EngineLoop.Frames(2);
			Console.WriteLine("the car drives out of range at {0:F1} s", Time.realtimeSinceStartup);
			CoreStub.Push("drop");
			EngineLoop.RunFor(3f);
			Console.WriteLine("the phone's Bluetooth is turned off");
			CoreStub.Set("bluetooth", "off");
			connectionEvent.RequestBluetoothState();
			EngineLoop.Frames(2);
			// Passes on exactly three monitor reports in all and Bluetooth reading Disabled.
			return reports.Count == 3 && connectionEvent.BluetoothState == BluetoothState.Disabled ? 0 : 1;
		}

		public static int AppCommands(string[] args)
		{
			var car = BuildApp();
			if (!Connect(car))
				return SdkJobs.Fail("no car connected");
			var events = SdkJobs.Listen(car);
			// The mark lets SdkJobs.Settle start from the point where this job's commands begin.
			var mark = CoreStub.Count;
			car.DriveAckermann(15f, 0.5f);
			car.DriveWithRawMotors(RawMotorMode.Forward, 0.5f, RawMotorMode.Forward, 0.5f);
			car.HeadLightsValue = 1f;
			car.AnimateMouth(AnimationMotorMode.Absolute, 40, 300);
			car.ExecuteAnimationProfile(3);
			car.PlayAudioFile(5, AudioPlaybackMode.OneShot);
			car.PlayAudioFile(6, AudioPlaybackMode.OneShot);
			car.EnableCollisionDetection();
			car.SetPowerOptions(LMQPowerOptions.SleepWhileCharging);
			car.RequestPowerOptions();
			car.RequestNordicVersion();
			car.RequestMacAddress();
			car.RequestBatteryState();
			car.SaveConfiguration();
			SdkJobs.Settle(mark);
			// The collision is pushed only after EnableCollisionDetection; the check wants exactly
			// one CollisionDetected among exactly eight events heard.
			CoreStub.Push("collision");
			EngineLoop.Frames(2);
			car.DeepSleep();
			EngineLoop.Frames(2);
			return events.Count(e => e.StartsWith("CollisionDetected")) == 1 && events.Count == 8 ? 0 : 1;
		}

		public static int ToyData(string[] args)
		{
			var car = BuildApp();
			var go = Inactive("ToyData");
			// The provider is activated and a frame runs before Connect, so it is already awake
			// when the car connects.
			var data = Add<ToyDataVersionProviderBehaviour>(go, "_lastResponseTimeout", 5f);
			go.SetActive(true);
			var complete = false;
			data.VersionsCollectionComplete += (s, e) => complete = true;
			EngineLoop.Frame();
			Connect(car);
			// RunUntil is given 20 s here; the values are printed whether or not collection
			// completed, and only completion decides the result.
			EngineLoop.RunUntil(() => complete, 20f);
			Console.WriteLine("collected after {0:F1} s: {1}", Time.time, complete);
			Console.WriteLine("  car {0}, MAC {1}, Nordic {2}, ST {3}", data.ToyName, data.MacAddress, data.NordicVersion, data.StVersion);
			Console.WriteLine("  animation version {0}, audio CRC {1}, language {2}", data.AnimationVersion, data.AudioCRC, data.ToyLanguage);
			Console.WriteLine("  Wi-Fi MAC {0}: network {1}, password {2}", data.WifiMac, data.NetworkName, data.Password);
			Console.WriteLine("  update flags: Nordic {0}, ST {1}, audio {2}, animations {3}", data.NordicUpdateFlagSet, data.StUpdateFlagSet, data.AudioUpdateFlagSet, data.AnimationUpdateFlagSet);
			return complete ? 0 : 1;
		}

		public static int Battery(string[] args)
		{
			var car = BuildApp();
			var go = Inactive("Battery");
			// Polling is every 5 s, and the first run below lasts 5.1 s, just past one period.
			var battery = Add<ToyBatteryPercentageBehaviour>(go, "_pollSeconds", 5f);
			var plugin = Add<ToyPluginStateBehaviour>(go);
			battery.BatteryPercentageChanged += (s, e) => Print("battery " + e.Value + "%");
			plugin.PluginStateReceived += (s, e) => Print("on the charger: " + e.Value);
			go.SetActive(true);
			Connect(car);
			EngineLoop.RunFor(5.1f);
			Console.WriteLine("the car is put on its charger and runs down to 64%");
			CoreStub.Set("batterystate", "charging");
			CoreStub.Set("battery", "64");
			// The state is asked for at once rather than at the next poll; the job passes only on
			// exactly 64 and PluggedIn true.
			car.RequestBatteryState();
			EngineLoop.RunFor(5f);
			return battery.BatteryPercentage == 64f && plugin.PluggedIn ? 0 : 1;
		}

		public static int CapTouch(string[] args)
		{
			var car = BuildApp();
			Connect(car);
			// The mark is taken after Connect, so cap-touch commands sent while connecting are not
			// counted.
			var mark = CoreStub.Count;
			var go = Inactive("DriveScene");
			Add<Cars.Driving.DrivingControllerBehaviour>(go, "_lmqToyAdapterContainer", car);
			var driving = Add<Cars.Driving.DrivingControllerContainerBehaviour>(go);
			Add<Cars.CapacitiveTouch.ToggleCapTouchWhenDrivingBehaviour>(go, "_drivingController", driving, "_toyAdapter", car);
			go.SetActive(true);
			EngineLoop.Frame();
			Console.WriteLine("touch on: " + CoreStub.Get("enablecaptouch.enable"));
			driving.Drive(0.5f);
			Console.WriteLine("driving, touch on: " + CoreStub.Get("enablecaptouch.enable"));
			driving.Drive(0f);
			Console.WriteLine("stopped, touch on: " + CoreStub.Get("enablecaptouch.enable"));
			SdkJobs.Settle(mark);
			Console.WriteLine("the car is put away, then the drive screen closes");
			// The car is put away before the drive scene is destroyed; the job passes only with no
			// engine errors and exactly three enablecaptouch commands since the mark.
			car.Disconnect();
			UnityEngine.Object.Destroy(go);
			EngineLoop.Frame();
			Console.WriteLine("  errors: " + EngineLoop.Errors.Count);
			return CoreStub.Received(mark).Count(t => t.StartsWith("c:enablecaptouch")) == 3 && EngineLoop.Errors.Count == 0 ? 0 : 1;
		}

		public static int SensorData(string[] args)
		{
			var car = BuildApp();
			var go = Inactive("Sensors");
			var speed = Add<SpeedDataProviderBehaviour>(go);
			var yaw = Add<YawDataProviderBehaviour>(go);
			var accel = Add<AccelerometerProviderBehaviour>(go);
			var readings = 0;
			speed.LocatorUpdated += (s, e) => { readings++; Print(string.Format("location {0} (was {1}), speed {2:F2}", e.CurrentLocation, e.PrevLocation, e.Speed)); };
			yaw.YawUpdated += (s, e) => { readings++; Print(string.Format("yaw {0} (was {1}), turning {2:F1}/s", e.CurrentYaw, e.PrevYaw, e.AngularVelocity)); };
			accel.AccelerationUpdated += (s, e) => { readings++; Print("acceleration " + e.Acceleration); };
			go.SetActive(true);
			Connect(car);
			var mark = CoreStub.Count;
			// These frames let each provider's Update find the car's SensorControl, subscribe and
			// enable its sensors before any reading is pushed.
			EngineLoop.Frames(2);
			SdkJobs.Settle(mark);
			CoreStub.Push("sensor", "loc=0,0;vel=0.3,0.4;att=0,0,10;accel=0,0,1;");
			// The half second gives the yaw provider time between readings: its first reading has
			// no previous yaw, so it reports a turn rate of 0, and the second divides the yaw
			// change by the time since the first.
			EngineLoop.RunFor(0.5f);
			CoreStub.Push("sensor", "loc=1.5,2;vel=0.6,0.8;att=0,0,25;accel=0,0,-1;");
			EngineLoop.Frames(2);
			// Six readings: three providers, each reporting once for each of the two pushes.
			return readings == 6 ? 0 : 1;
		}
	}
}
