/*
 * Runs the toy SDK's jobs against the simulated car. Each job resets the scene, connects a toy
 * through ToyBox, calls SDK methods and lets EngineLoop run frames so replies and events come
 * back. It then returns 0 on success, 1 on failure, and 2 for a Sistr call with the wrong argument
 * count. Jobs read what the car got by taking CoreStub.Count as a mark before their calls and
 * passing it to Settle. They read events through Listen, which logs every event of an object into
 * one list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Sytavan;
using Sytavan.Bridge;
using Sytavan.Debug;
using UnityEngine;

namespace Host
{
	/// <summary>The toy SDK's jobs (001_Sytavan), run against the car of the toy stand-in.</summary>
	public static class SdkJobs
	{
		/// <summary>
		/// Each entry pairs a command word and its help text with the method run for it; the
		/// iterator builds new Job objects on every enumeration.
		/// </summary>
		public static IEnumerable<Job> All
		{
			get
			{
				yield return new Job("sistr", "<text>  parse a toy protocol text and build it again", Sistr);
				yield return new Job("bridge", "bring up the toy bridge; messages reach the app on the next frame", Bridge);
				yield return new Job("connect", "[prefix]  find a toy by its name prefix, connect it and put it away", Connect);
				yield return new Job("drive", "drive the car: roll, raw motors, steering, drift, flip drive", Drive);
				yield return new Job("lights", "the car's head and tail lights and idle animations", Lights);
				yield return new Job("animate", "eyes, mouth, suspension, animation profiles and bundles", Animate);
				yield return new Job("audio", "the car's volume, sounds and audio image checks", Audio);
				yield return new Job("sensing", "touch, collisions, manoeuvres and sensor streaming", Sensing);
				yield return new Job("status", "battery, addresses, model, versions, updates, MCU status", Status);
				yield return new Job("power", "power options, saving the configuration, sleep", Power);
				yield return new Job("logging", "log levels and the phone's Wi-Fi network", Logging);
			}
		}

		#region Scene

		/// <summary>A new run: an empty scene, time at zero, the car as it leaves the box.</summary>
		public static void StartScene()
		{
			EngineLoop.Reset();
			CoreStub.Reset();
		}

		/// <summary>Finds the car with a name filter and connects the first one found, as the app does.</summary>
		public static LMQToy ConnectCar(string prefix = "LM-")
		{
			return ConnectToy(prefix) as LMQToy;
		}

		/// <summary>Finds and connects a toy of any kind; the simulated toy takes the given name first.</summary>
		public static IToy ConnectToy(string prefix, string toyName = null)
		{
			StartScene();
			if (toyName != null)
				CoreStub.Set("name", toyName);
			IToy ready = null;
			// Attached before the search starts so a ToyReady raised in the first frames is not
			// missed; only the last toy reported is kept.
			EventHandler<ToyReadyEventArgs> onReady = (s, e) => ready = e.Toy;
			ToyBox.Instance.ToyReady += onReady;
			ToyBox.Instance.SetFilter(new NamePrefixToyFilter(new[] { prefix }));
			// Returning true accepts the first toy the filter lets through, and stopping the
			// search inside the callback keeps more toys from being offered, so at most one
			// connects per call.
			ToyBox.Instance.LookForToys((name, rssi) =>
			{
				Console.WriteLine("found {0} (signal {1}, {2})", name, rssi, Toy.TypeFromName(name));
				ToyBox.Instance.StopLookingForToys();
				return true;
			}, 0f);
			// Frames run until a toy is ready or two seconds of simulated time pass; on timeout
			// ready stays null and null is returned.
			EngineLoop.RunUntil(() => ready != null, 2f);
			ToyBox.Instance.ToyReady -= onReady;
			if (ready != null)
				Console.WriteLine("connected {0} ({1}), state {2}", ready.Name, ready.Identifier, ready.State);
			return ready;
		}

		/// <summary>Runs a few frames, then prints what the car received since the mark.</summary>
		public static List<string> Settle(int mark)
		{
			// Three frames give queued messages time to reach the car; mark is a CoreStub.Count
			// taken before the calls, so only their texts come back.
			EngineLoop.Frames(3);
			var received = CoreStub.Received(mark);
			foreach (var text in received)
				Console.WriteLine("  car received: " + text);
			return received;
		}

		/// <summary>Prints each event the source raises and keeps it in the returned list.</summary>
		public static List<string> Listen(object source)
		{
			var log = new List<string>();
			// Handler<T> is private and generic, so it is found by reflection and closed over each
			// event's argument type below.
			var make = typeof(SdkJobs).GetMethod("Handler", BindingFlags.NonPublic | BindingFlags.Static);
			foreach (var ev in source.GetType().GetEvents())
			{
				if (ev.Name == "ReceivedResponse" || ev.Name == "ReceivedAsyncMessage")
					continue;
				// For EventHandler<ToyReadyEventArgs> the first type argument, ToyReadyEventArgs,
				// is used; a non-generic handler type falls back to EventArgs.
				var type = ev.EventHandlerType.IsGenericType ? ev.EventHandlerType.GetGenericArguments()[0] : typeof(EventArgs);
				var handler = (Delegate)make.MakeGenericMethod(type).Invoke(null, new object[] { ev.Name, log });
				// The EventHandler<T> from Handler is rebuilt from its target and method so it
				// matches the event's own delegate type, which need not be EventHandler<T>;
				// AddEventHandler does not accept a delegate of another type.
				ev.AddEventHandler(source, Delegate.CreateDelegate(ev.EventHandlerType, handler.Target, handler.Method));
			}
			return log;
		}

		private static EventHandler<T> Handler<T>(string name, List<string> log)
		{
			return (sender, e) =>
			{
				// Indexers are skipped because GetValue without index arguments throws for them;
				// arguments with properties A=1 and B="x" give the line "Name(A=1, B=x)".
				var values = e.GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0)
					.Select(p => p.Name + "=" + Describe(p.GetValue(e)));
				var line = name + "(" + string.Join(", ", values) + ")";
				log.Add(line);
				Console.WriteLine("  event " + line);
			};
		}

		private static string Describe(object value)
		{
			var toy = value as IToy;
			if (toy != null)
				return toy.Name;
			var list = value as System.Collections.IEnumerable;
			// Strings are enumerable, so they are excluded to keep "abc" from becoming "a,b,c";
			// other collections are joined with commas, e.g. an int array {1, 2} gives "1,2", and
			// null gives an empty string.
			return list != null && !(value is string) ? string.Join(",", list.Cast<object>()) : Convert.ToString(value);
		}

		public static int Fail(string message)
		{
			Console.WriteLine(message);
			return 1;
		}

		#endregion

		/// <summary>Parses the text as the bridge does with what a toy sends, and builds it again.</summary>
		public static int Sistr(string[] args)
		{
			if (args.Length != 1)
			{
				Console.Error.WriteLine("usage: sistr \"c:name(key=value;)\"");
				return 2;
			}
			// A null result means the text did not parse; the usage line shows the expected form:
			// a type letter, a colon, a name, and key=value pairs in parentheses, each ending in a
			// semicolon.
			var parsed = SistrFactory.ParseSistr(args[0]);
			if (parsed == null)
				return Fail("not a sistr: " + args[0]);
			Console.WriteLine("type: " + parsed.Type);
			Console.WriteLine("name: " + parsed.Name);
			foreach (var pair in parsed.DataDictionary)
				Console.WriteLine("  " + pair.Key + " = " + pair.Value);
			Console.WriteLine("built again: " + SistrFactory.MakeSistr(parsed.Type, parsed.Name, parsed.DataDictionary));
			return 0;
		}

		/// <summary>Counts the bridge messages that reach the app while the bridge is up, paused and resumed.</summary>
		public static int Bridge(string[] args)
		{
			StartScene();
			// Sent before Init, and again after Final, to print what SendSistr returns while the
			// bridge is down.
			Console.WriteLine("send before Init: " + NativeBridge.SendSistr("b:getbuildid()"));
			var delivered = 0;
			EventHandler<ReceivedSistrEventArgs> count = (s, e) => delivered += e.Sistr.Name == "toyfound" ? 1 : 0;
			NativeBridge.ReceivedSistr += count;
			try
			{
				NativeBridge.Init();
				Console.WriteLine("bridge up; searching");
				NativeBridge.SendSistr(SistrFactory.MakeSistr('b', "lookfortoys"));
				Console.WriteLine("delivered before the frame: " + delivered);
				EngineLoop.Frame();
				Console.WriteLine("delivered after the frame: " + delivered);
				NativeBridge.Pause();
				NativeBridge.SendSistr(SistrFactory.MakeSistr('b', "lookfortoys"));
				EngineLoop.Frame();
				Console.WriteLine("delivered while paused: " + delivered);
				NativeBridge.Resume();
				NativeBridge.SendSistr(SistrFactory.MakeSistr('b', "lookfortoys"));
				EngineLoop.Frame();
				Console.WriteLine("delivered after resuming: " + delivered);
				NativeBridge.Final();
				Console.WriteLine("send after Final: " + NativeBridge.SendSistr("b:getbuildid()"));
			}
			finally
			{
				NativeBridge.ReceivedSistr -= count;
			}
			// Three searches are sent: after Init, while paused and after Resume; the job passes
			// only when exactly two toyfound messages were counted in all.
			return delivered == 2 ? 0 : 1;
		}

		/// <summary>Finds and connects the car, puts it away, then tries a car that fails to connect.</summary>
		public static int Connect(string[] args)
		{
			var events = Listen(ToyBox.Instance);
			var car = ConnectToy(args.Length > 0 ? args[0] : "LM-");
			if (car == null)
				return Fail("no toy connected");
			ToyBox.Instance.PutAway(car, false);
			EngineLoop.Frames(3);
			Console.WriteLine("put away, state " + car.State);
			Console.WriteLine("a toy that fails to connect:");
			// The simulated car is told to fail its next connect; the search accepts it as
			// ConnectToy does, and the job passes only if a line starting ToyFailedToConnect was
			// logged.
			CoreStub.Set("fail", "connect");
			ToyBox.Instance.LookForToys((name, rssi) =>
			{
				ToyBox.Instance.StopLookingForToys();
				return true;
			}, 0f);
			EngineLoop.Frames(3);
			return events.Any(e => e.StartsWith("ToyFailedToConnect")) ? 0 : 1;
		}

		/// <summary>
		/// Nine drive settings and calls follow the mark; the job passes only when exactly nine
		/// texts reached the car.
		/// </summary>
		public static int Drive(string[] args)
		{
			var car = ConnectCar();
			if (car == null)
				return Fail("no car connected");
			var mark = CoreStub.Count;
			car.UserDriveEnabled = true;
			car.Roll(90f, 0.5f);
			car.Roll(45f, 1f, true, false);
			car.StopRoll(45f);
			car.DriveWithRawMotors(RawMotorMode.Forward, 0.8f, RawMotorMode.Reverse, 1.5f);
			car.DriveAckermann(-20f, 0.6f);
			car.Drift(true);
			car.EnableFlipDrive(true);
			car.ResetYaw();
			return Settle(mark).Count == 9 ? 0 : 1;
		}

		public static int Lights(string[] args)
		{
			var car = ConnectCar();
			if (car == null)
				return Fail("no car connected");
			var mark = CoreStub.Count;
			car.HeadLightsValue = 1f;
			car.TailLightsValue = 0.5f;
			car.IdleAnimationsEnabled = false;
			Settle(mark);
			Console.WriteLine("head lights {0}, tail lights {1}, idle {2}", CoreStub.Get("headlights.val"), CoreStub.Get("taillights.enable"), CoreStub.Get("enableidle.enable"));
			return 0;
		}

		/// <summary>
		/// A five-byte file in the cache folder is given to UploadAnimationBundle; the job passes
		/// only when Listen logged exactly three events from the car.
		/// </summary>
		public static int Animate(string[] args)
		{
			var car = ConnectCar();
			if (car == null)
				return Fail("no car connected");
			var events = Listen(car);
			var bundle = Path.Combine(Application.temporaryCachePath, "bundle7.bin");
			File.WriteAllBytes(bundle, new byte[] { 1, 2, 3, 4, 5 });
			var mark = CoreStub.Count;
			car.AnimateEyes(100, 20, 120, 20, 300);
			car.AnimateMouth(AnimationMotorMode.Absolute, 30f, 500);
			car.AnimateSuspension(AnimationMotorMode.Relative, AnimationMotorMode.Relative, 10f, -10f, 400);
			car.ExecuteAnimationProfile(7);
			car.UploadAnimationBundle(bundle, 2);
			car.GetAnimationVersion();
			Settle(mark);
			return events.Count == 3 ? 0 : 1;
		}

		public static int Audio(string[] args)
		{
			var car = ConnectCar();
			if (car == null)
				return Fail("no car connected");
			var events = Listen(car);
			var mark = CoreStub.Count;
			car.Volume = 0.5f;
			car.RequestVolume();
			car.PlayAudioFile(12, AudioPlaybackMode.OneShot);
			car.SetAudioCRC(3735928559u);
			car.RequestAudioCRC();
			car.RequestLastAudioBlockWritten(10);
			car.SpotCheckCRC(0, 64);
			Settle(mark);
			return events.Count == 3 ? 0 : 1;
		}

		public static int Sensing(string[] args)
		{
			var car = ConnectCar();
			if (car == null)
				return Fail("no car connected");
			var events = Listen(car);
			// Sensor data is raised by SensorControl, not the car, so Listen does not see it; this
			// handler prints both readings and adds its own entry to the same list.
			car.SensorControl.SensorDataReceieved += (s, e) =>
			{
				var locator = e.GetSensorData<LocatorSensorData>();
				var velocity = e.GetSensorData<VelocitySensorData>();
				Console.WriteLine("  sensor data: locator ({0}, {1}), velocity ({2}, {3})", locator.X, locator.Y, velocity.X, velocity.Y);
				events.Add("SensorDataReceieved");
			};
			var mark = CoreStub.Count;
			Console.WriteLine("touch before it is turned on sent: " + CoreStub.Push("captouch", "hood"));
			car.EnableCapacitiveTouch(true);
			car.EnableCollisionDetection();
			car.ConfigureCollisionDetection();
			car.SubscribeManeuverAsyncNotification(new[] { new ManeuverConfigData { ManeuverID = ManeuverID.DonutLeft, Config0 = 10 } });
			car.SensorControl.EnableSensors(new[] { SensorControl.SensorDataType.Locator, SensorControl.SensorDataType.Velocity });
			Settle(mark);
			// Four pushes after setup has settled: a touch, a collision, a manoeuvre and a sensor
			// sample; the job passes when the list holds exactly four entries, Listen lines and
			// the sensor handler's together.
			CoreStub.Push("captouch", "roof");
			CoreStub.Push("collision");
			CoreStub.Push("maneuver", "donutleft");
			CoreStub.Push("sensor", "loc=1.5,-2;vel=0.25,0.5;");
			EngineLoop.Frames(2);
			return events.Count == 4 ? 0 : 1;
		}

		public static int Status(string[] args)
		{
			var car = ConnectCar();
			if (car == null)
				return Fail("no car connected");
			var events = Listen(car);
			var mark = CoreStub.Count;
			car.GetBatteryPercentage();
			car.RequestBatteryState();
			car.RequestMacAddress();
			car.RequestWifiMAC();
			car.GetModelNumber();
			car.GetStatsId();
			car.GetNordicVersion();
			car.GetStVersion();
			car.RequestPendingUpdateFlags();
			car.GetMcuStatus();
			Settle(mark);
			return events.Count == 10 ? 0 : 1;
		}

		public static int Power(string[] args)
		{
			var car = ConnectCar();
			if (car == null)
				return Fail("no car connected");
			var events = Listen(car);
			var mark = CoreStub.Count;
			car.SetPowerOptions(PowerOptions.SleepWhileCharging | PowerOptions.DoubleTapToWake);
			car.GetPowerOptions();
			car.SaveConfiguration();
			car.SoftSleep();
			car.DeepSleep();
			Settle(mark);
			Console.WriteLine("the car sleeps: " + CoreStub.Get("sleep"));
			return events.Count == 2 ? 0 : 1;
		}

		public static int Logging(string[] args)
		{
			StartScene();
			// The bridge is up before the levels change; CoreStub's logs value is printed after
			// each change, and Verbose output is sent once at Verbose and once below Warn.
			NativeBridge.Init();
			DLog.MinLogLevel = DLog.LogLevel.Verbose;
			Console.WriteLine("native logs: " + CoreStub.Get("logs"));
			DLog.Verbose("shown at Verbose");
			DLog.MinLogLevel = DLog.LogLevel.Warn;
			Console.WriteLine("native logs: " + CoreStub.Get("logs"));
			DLog.Verbose("not shown at Warn");
			DLog.Warn("warning {0}", 1);
			DLog.MinLogLevel = DLog.LogLevel.Off;
			Console.WriteLine("Wi-Fi network: " + WifiHelper.GetWifiSSID());
			return 0;
		}
	}
}
