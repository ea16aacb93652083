/*
 * Drives the connected car through the drive screen's controls and checks what reaches it. Every
 * job starts with DriveScene, which builds the app and a connected car, then adds controls to
 * inactive objects, activates them and feeds in touches, slider values, button holds or sensor
 * readings frame by frame. Jobs that check the car's input take CoreStub.Count as a mark before
 * acting and read back only texts received after it, through SdkJobs.Settle or CoreStub.Received.
 * Widget, MainCamera, Touch, Stream and Reading are shared helpers. Each job returns 0 when its
 * checks pass and 1 otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AssemblyCSharp;
using Cars.Driving;
using Cars.ToyAdapter;
using Cars.UI;
using Cars.Utils;
using Drive;
using ModulePresentationV2;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Host.SceneBuilder;

namespace Host
{
	/// <summary>Driving the car from the drive screen (Drive, Cars.Driving).</summary>
	public static class DriveJobs
	{
		public static IEnumerable<Job> All
		{
			get
			{
				yield return new Job("dragdrive", "drive by dragging on the touch pad, with the joystick puck", DragDrive);
				yield return new Job("sliderdrive", "drive with a speed and a steering slider that springs back", SliderDrive);
				yield return new Job("holdbuttons", "hold to boost, drift, flip drive and reverse", HoldButtons);
				yield return new Job("maneuvers", "maneuvers found in the car's sensor stream, and the drive statistics", Maneuvers);
				yield return new Job("driveswitch", "driving turned off and on by reports and the app going away", DriveSwitch);
			}
		}

		/// <summary>The drive screen's controller over the connected car.</summary>
		public static DrivingControllerContainerBehaviour DriveScene(out LMQToyAdapterContainerBehaviour car)
		{
			// The car is connected before the controller is added, so the controller starts
			// against a linked car. Its started and stopped events are printed as they happen.
			car = ConnectionJobs.BuildApp();
			ConnectionJobs.Connect(car);
			var go = Inactive("DriveController");
			Add<DrivingControllerBehaviour>(go, "_lmqToyAdapterContainer", car);
			var driving = Add<DrivingControllerContainerBehaviour>(go);
			driving.DrivingStarted += (s, e) => ConnectionJobs.Print("driving started");
			driving.Stopped += (s, e) => ConnectionJobs.Print("stopped");
			go.SetActive(true);
			return driving;
		}

		/// <summary>A UI element of the drive screen: a box of the given size at a place on the screen.</summary>
		public static GameObject Widget(string name, float x, float y, float size)
		{
			// Left inactive, like the other built objects, until the caller has added its
			// behaviours.
			var go = Inactive(name);
			var rect = go.AddComponent<RectTransform>();
			rect.sizeDelta = new Vector2(size, size);
			// Position is in screen units; DragDrive's pad and puck both start at (500, 300).
			rect.position = new Vector3(x, y, 0f);
			return go;
		}

		/// <summary>The scene's camera, tagged as the main one.</summary>
		public static void MainCamera()
		{
			// The tag lets lookups for the main camera find this one.
			var cameraObject = new GameObject("Main Camera") { tag = "MainCamera" };
			cameraObject.AddComponent<Camera>();
			cameraObject.AddComponent<MainCameraSingletonBehaviour>();
		}

		public static PointerEventData Touch(float x, float y)
		{
			// Press and current position start equal; callers move position to make a drag.
			return new PointerEventData { pointerId = 1, position = new Vector2(x, y), pressPosition = new Vector2(x, y) };
		}

		public static int DragDrive(string[] args)
		{
			LMQToyAdapterContainerBehaviour car;
			var driving = DriveScene(out car);
			MainCamera();
			var pad = Widget("TouchPad", 500f, 300f, 200f);
			var cameras = Add<MainCameraContainerBehaviour>(pad);
			var drag = Add<DragTouchBehaviour>(pad, "_cameraContainer", cameras);
			var puck = Widget("Puck", 500f, 300f, 40f);
			puck.transform.SetParent(pad.transform);
			// The 100 wheel radius and 20 puck radius are half the pad and puck sizes given to
			// Widget above, 200 and 40.
			var joystick = Add<JoystickBehaviour>(pad, "_dragBehaviour", drag, "_puckObject", puck.transform, "_wheelRadius", 100f, "_puckRadius", 20f);
			joystick.PositionChanged += (s, e) => ConnectionJobs.Print("puck at " + puck.transform.position);
			var heading = Add<AutoHeadingAdjustmentBehaviour>(pad);
			Add<DriveWithDragTouchBehaviour>(pad, "_dragTouch", drag, "_drivingControlBehaviour", driving, "_autoHeadingBehaviour", heading);
			pad.SetActive(true);
			EngineLoop.Frame();
			// The mark is taken after the first frame, so start-up traffic is not counted.
			var mark = CoreStub.Count;
			Console.WriteLine("finger down in the middle of the pad, then up and to the right");
			var touch = Touch(500f, 300f);
			drag.OnPointerDown(touch);
			// Three moves up and to the right, each followed by a frame so the drive behaviour
			// sees every step. The last point is 80 right and 100 up from the press.
			foreach (var point in new[] { new Vector2(510f, 330f), new Vector2(540f, 380f), new Vector2(580f, 400f) })
			{
				touch.position = point;
				drag.OnDrag(touch);
				EngineLoop.Frame();
			}
			Console.WriteLine("finger up");
			drag.OnPointerUp(touch);
			EngineLoop.Frame();
			// Keeps only steering commands, with repeats removed.
			var sent = SdkJobs.Settle(mark).Where(t => t.StartsWith("c:absyawsteer")).Distinct().ToList();
			Console.WriteLine("the say-something button tapped twice, then again once the car's animation is over");
			AnimationJobs.WriteManifest();
			var say = Inactive("SaySomething");
			// Builds a WeightedAnimation by setting its private weight and key fields; Giggle gets
			// weight 3 and Cheer gets 1.
			Func<int, string, Cars.DriveScene.UI.WeightedAnimation> weighted = (weight, key) =>
			{
				var item = new Cars.DriveScene.UI.WeightedAnimation();
				Set(item, "_weight", weight);
				Set(item, "_animationKey", key);
				return item;
			};
			var saySomething = Add<Cars.DriveScene.UI.SaySomethingBehaviour>(say, "_manifestProvider", AnimationJobs.Provider(Inactive("Manifest", say), "Happy"), "_category", "Happy",
				"_weightedAnimations", new List<Cars.DriveScene.UI.WeightedAnimation> { weighted(3, "Giggle"), weighted(1, "Cheer") }, "_toyAdapter", car);
			var sayButton = Add<Button>(say);
			sayButton.onClick.AddListener(saySomething.PlayAnimation);
			say.SetActive(true);
			EngineLoop.Frame();
			mark = CoreStub.Count;
			// Two taps before anything settles. once counts the animation commands they produced,
			// and success needs exactly one.
			sayButton.onClick.Invoke();
			sayButton.onClick.Invoke();
			var once = SdkJobs.Settle(mark).Count(t => t.StartsWith("c:execanimationprofile"));
			// again marks the point just before the third tap, which comes after the first
			// animation has settled.
			var again = CoreStub.Count;
			sayButton.onClick.Invoke();
			SdkJobs.Settle(again);
			// Read from the first mark, so said covers both rounds: two animation commands in all
			// if the second tap added none.
			var said = CoreStub.Received(mark).Where(t => t.StartsWith("c:execanimationprofile")).ToList();
			ConnectionJobs.Print(string.Format("after two taps {0} animation; then {1}", once, string.Join(", ", said)));
			// Success needs more than two distinct steering commands, the last one with speed 0
			// after the finger lifts, one animation from the double tap and two in total.
			return sent.Count > 2 && sent.Last().Contains("speed=0;") && once == 1 && said.Count == 2 ? 0 : 1;
		}

		public static int SliderDrive(string[] args)
		{
			LMQToyAdapterContainerBehaviour car;
			var driving = DriveScene(out car);
			var go = Inactive("Sliders");
			var speed = Add<Slider>(Widget("Speed", 100f, 300f, 200f));
			// Unity sliders run from 0 to 1 by default; a minimum of -1 lets speed go backward and
			// steering go left.
			speed.minValue = -1f;
			var steering = Add<Slider>(Widget("Steering", 900f, 100f, 200f));
			steering.minValue = -1f;
			var spring = Add<JoystickSliderBehaviour>(speed.gameObject, "_slider", speed);
			var sliders = Add<DriveWithSlidersBehaviour>(go, "_drivingControllerContainer", driving, "_speedSlider", speed, "_steeringSlider", steering, "_speedScale", 0.5f);
			speed.gameObject.SetActive(true);
			steering.gameObject.SetActive(true);
			go.SetActive(true);
			EngineLoop.Frame();
			var mark = CoreStub.Count;
			Console.WriteLine("speed pushed up, steering to the left");
			// The spring is pressed before the values change and released a frame later. On
			// release it sets the speed slider back to 0, which the next line prints.
			spring.OnPointerDown(Touch(100f, 300f));
			speed.value = 0.8f;
			steering.value = -0.5f;
			EngineLoop.Frame();
			spring.OnPointerUp(Touch(100f, 350f));
			Console.WriteLine("speed slider let go: it springs back to {0}", speed.value);
			EngineLoop.Frame();
			Console.WriteLine("sliders turned off");
			// The slider driver is disabled before Settle, so any stop command it sends is among
			// the texts read.
			sliders.enabled = false;
			var sent = SdkJobs.Settle(mark).Distinct().ToList();
			return speed.value == 0f && sent.Any(t => t.Contains("speed=0;")) ? 0 : 1;
		}

		public static int HoldButtons(string[] args)
		{
			LMQToyAdapterContainerBehaviour car;
			var driving = DriveScene(out car);
			var go = Inactive("Buttons");
			var boost = Add<BoostSpeedScaleOnHoldBehaviour>(go, "_drivingController", driving, "_boostSpeedScale", 1.5f);
			boost.StartedBoosting += (s, e) => ConnectionJobs.Print("boosting, speed scale " + driving.SpeedScale);
			boost.StoppedBoosting += (s, e) => ConnectionJobs.Print("boost over, speed scale " + driving.SpeedScale);
			var drift = Add<DriftOnButtonHeldBehaviour>(go, "_lmqToyAdapterContainer", car);
			var flip = Add<FlipDriveOnHeldBehaviour>(go, "_toyContainer", car);
			var reverse = Add<ReportReverseOnHoldBehaviour>(go);
			reverse.Started += (s, e) => ConnectionJobs.Print("reverse held");
			reverse.Stopped += (s, e) => ConnectionJobs.Print("reverse let go");
			go.SetActive(true);
			// Half a second of frames before the mark keeps start-up traffic out of the count.
			EngineLoop.RunFor(0.5f);
			var mark = CoreStub.Count;
			// Each control is held for 0.5 and released, then 0.5 passes before the next one. The
			// cast to IPointerUpHandler relies on all four controls handling both pointer events.
			foreach (var button in new IPointerDownHandler[] { boost, drift, flip, reverse })
			{
				Console.WriteLine(button.GetType().Name + " held, then let go");
				button.OnPointerDown(Touch(0f, 0f));
				EngineLoop.RunFor(0.5f);
				((IPointerUpHandler)button).OnPointerUp(Touch(0f, 0f));
				EngineLoop.RunFor(0.5f);
			}
			var sent = SdkJobs.Settle(mark);
			// Exactly four texts must reach the car for the four holds, and the speed scale must
			// be back at 0.8 after boosting.
			return sent.Count == 4 && driving.SpeedScale == 0.8f ? 0 : 1;
		}

		/// <summary>Pushes a sensor reading each frame for the given seconds.</summary>
		public static void Stream(float seconds, Func<float, string> reading)
		{
			// The small margin keeps float drift from adding a frame. For example, if FrameSeconds
			// were 0.1, 0.5 seconds would give frames at t = 0 to 0.4, and a t that sums to 0.4999
			// does not add a sixth.
			for (var t = 0f; t < seconds - 1e-3f; t += EngineLoop.FrameSeconds)
			{
				CoreStub.Push("sensor", reading(t));
				EngineLoop.Frame();
			}
		}

		private static string Reading(float x, float y, float speed, float yaw, float z = 1f)
		{
			// Invariant culture keeps the decimal point a dot whatever the machine's locale, since
			// commas already separate the fields. Speed is vel's second value, yaw is att's third,
			// and z is accel's third, 1 by default.
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "loc={0},{1};vel=0,{2};att=0,0,{3};accel=0,0,{4};", x, y, speed, yaw, z);
		}

		public static int Maneuvers(string[] args)
		{
			LMQToyAdapterContainerBehaviour car;
			var driving = DriveScene(out car);
			var go = Inactive("Maneuvers");
			var speed = Add<Cars.Sensors.DataProviders.SpeedDataProviderBehaviour>(go);
			var yaw = Add<Cars.Sensors.DataProviders.YawDataProviderBehaviour>(go);
			var accel = Add<Cars.Sensors.DataProviders.AccelerometerProviderBehaviour>(go);
			var boostButton = Add<BoostSpeedScaleOnHoldBehaviour>(go, "_drivingController", driving, "_boostSpeedScale", 1.2f);
			var reverseButton = Add<ReportReverseOnHoldBehaviour>(go);
			// One detector per maneuver type, each fed by the providers above. The sensor stream
			// below is laid out so that each type gets a chance to occur.
			var detectors = new Cars.Driving.ManeuverDetectors.AbstractManeuverDetectorBehaviour[]
			{
				Add<Cars.Driving.ManeuverDetectors.HighSpeedDetectorBehaviour>(go, "_maneuverType", Cars.Driving.ManeuverDetectors.ManeuverType.HighSpeed, "_speedProvider", speed, "_highSpeedThreshold", 0.8f, "_timeToMaintainHighSpeed", 1f),
				Add<Cars.Driving.ManeuverDetectors.StraightAwayManeuverDetectorBehaviour>(go, "_maneuverType", Cars.Driving.ManeuverDetectors.ManeuverType.StraightAway, "_yawProvider", yaw, "_locatorProvider", speed, "_maxYawFlucuation", 5f, "_minimumDistance", 20f),
				Add<Cars.Driving.ManeuverDetectors.TurnDetectorBehaviour>(go, "_maneuverType", Cars.Driving.ManeuverDetectors.ManeuverType.LeftTurn, "_yawProvider", yaw, "_yawThreshold", 80f, "_zeroThreshold", 1f),
				Add<Cars.Driving.ManeuverDetectors.SharpTurnDetectorBehaviour>(go, "_maneuverType", Cars.Driving.ManeuverDetectors.ManeuverType.SharpTurn, "_yawProvider", yaw, "_minAngularVelocity", 150f),
				Add<Cars.Driving.ManeuverDetectors.UpsideDownManeuverDetectorBehaviour>(go, "_maneuverType", Cars.Driving.ManeuverDetectors.ManeuverType.UpsideDown, "_accelerometer", accel, "_accelerometerThreshold", -0.5f),
				Add<Cars.Driving.ManeuverDetectors.CollisionManeuverDetectorBehaviour>(go, "_maneuverType", Cars.Driving.ManeuverDetectors.ManeuverType.Collision, "_toyContainer", car),
				Add<Cars.Driving.ManeuverDetectors.ReverseManeuverDetectorBehaviour>(go, "_maneuverType", Cars.Driving.ManeuverDetectors.ManeuverType.Reverse, "_reverseOnHold", reverseButton, "_locatorDataProvider", speed, "_durationThreshold", 1f),
				Add<Cars.Driving.ManeuverDetectors.BoostManeuverDetectorBehaviour>(go, "_maneuverType", Cars.Driving.ManeuverDetectors.ManeuverType.Boost, "_boostOnHold", boostButton, "_locatorDataProvider", speed),
				Add<Cars.Driving.ManeuverDetectors.InactivityManeuverDetectorBehaviour>(go, "_maneuverType", Cars.Driving.ManeuverDetectors.ManeuverType.Inactivity, "_buttonReporters", new List<AbstractMonitorBehaviour>(), "_yawDataProvider", yaw, "_locatorDataProvider", speed)
			};
			var found = new List<string>();
			foreach (var detector in detectors)
				detector.ManeuverDetected += (s, e) => { found.Add(e.Type.ToString()); ConnectionJobs.Print("maneuver: " + e.Type + " at " + Time.time.ToString("F1") + " s"); };
			var report = Add<Cars.Driving.ManeuverDetectors.ReportOnManeuverDetectedBehaviour>(go, "_maneuverDetector", detectors);
			var reports = 0;
			report.Reported += (s, e) => reports++;
			// Reports flow from the detectors to report, then to the game-event trigger, then to
			// both the statistics monitor and anyManeuver.
			var trigger = Add<Cars.GameEvent.TriggerGameEventOnReported>(go, "_monitors", new AbstractMonitorBehaviour[] { report });
			var stats = Add<Scripts.Analytics.SytavanStats.ManeuverStatsMonitorBehaviour>(go, "manueverEvent", trigger);
			var anyManeuver = Add<Cars.GameEvent.ManeuverDetectedEventBehaviour>(go, "_maneuverDetectors", new Cars.GameEvent.AbstractGameEventBehaviour[] { trigger });
			var gameEvents = 0;
			anyManeuver.Reported += (s, e) => gameEvents++;
			var statistics = 0;
			stats.OnStatReceived += (s, e) => statistics++;
			go.SetActive(true);
			// One second of frames before the first reading lets the detectors start up.
			EngineLoop.RunFor(1f);
			Console.WriteLine("full speed straight ahead");
			// Two seconds at speed 0.9 while y grows 20 per second: 40 units with no yaw change,
			// past the 20-unit minimum, and above the 0.8 threshold for longer than the required
			// 1.
			Stream(2f, t => Reading(0f, t * 20f, 0.9f, 0f));
			Console.WriteLine("a sharp left turn");
			// Yaw grows 200 degrees a second, above the 150 minimum for a sharp turn.
			Stream(0.5f, t => Reading(-t * 10f, 40f, 0.5f, t * 200f));
			Console.WriteLine("a bump, then the car lands on its roof");
			CoreStub.Push("collision");
			// z at -1 is below the -0.5 threshold for 2.5 seconds, with speed 0.
			Stream(2.5f, t => Reading(-5f, 40f, 0f, 100f, -1f));
			Console.WriteLine("reverse held while moving, then boost");
			reverseButton.OnPointerDown(Touch(0f, 0f));
			// Reverse is held for 1.5 while moving, past its 1 threshold; y now shrinks.
			Stream(1.5f, t => Reading(-5f, 40f - t, 0.3f, 100f));
			reverseButton.OnPointerUp(Touch(0f, 0f));
			boostButton.OnPointerDown(Touch(0f, 0f));
			Stream(0.3f, t => Reading(-5f, 40f + t, 0.3f, 100f));
			boostButton.OnPointerUp(Touch(0f, 0f));
			Console.WriteLine("left alone");
			// Sixteen seconds with no movement and no button reports, for the inactivity detector.
			Stream(16f, t => Reading(-5f, 40f, 0f, 100f));
			Console.WriteLine("a gentle left turn at 60 degrees a second, through north");
			var before = found.Count;
			// At 60 degrees a second from 100, yaw reaches 360 at about t = 4.33 and the modulo
			// wraps it to 0, so the turn crosses north. 60 stays below the sharp-turn minimum of
			// 150.
			Stream(5f, t => Reading(-5f, 40f, 0.3f, (100f + t * 60f) % 360f));
			var gentle = found.Skip(before).ToList();
			Console.WriteLine("{0} maneuvers, {1} reports, {2} drive statistics, {3} maneuver game events", found.Count, reports, statistics, gameEvents);
			// Success needs every detector type found at least once, one report and one game event
			// per maneuver, and a left turn but no sharp turn from the gentle turn.
			return found.Distinct().Count() == detectors.Length && reports == found.Count && gameEvents == found.Count && gentle.Contains("LeftTurn") && !gentle.Contains("SharpTurn") ? 0 : 1;
		}

		public static int DriveSwitch(string[] args)
		{
			LMQToyAdapterContainerBehaviour car;
			var driving = DriveScene(out car);
			var go = Inactive("DriveScreen");
			var speed = Add<Slider>(go);
			speed.minValue = -1f;
			// The steering slider sits on a child object, so each slider has its own object.
			var steering = Add<Slider>(Inactive("Steering", go));
			steering.minValue = -1f;
			var sliders = Add<DriveWithSlidersBehaviour>(go, "_drivingControllerContainer", driving, "_speedSlider", speed, "_steeringSlider", steering);
			var spring = Add<JoystickSliderBehaviour>(go, "_slider", speed);
			var pause = Add<SendReportBehaviour>(go);
			var resume = Add<SendReportBehaviour>(go);
			// The enabler turns the slider driver off on a report from pause and back on on a
			// report from resume.
			Add<DrivingEnablerControllerBehaviour>(go, "_driveBehaviour", sliders, "_driveDisablingEvents", new AbstractMonitorBehaviour[] { pause }, "_driveEnablingEvents", new AbstractMonitorBehaviour[] { resume });
			var app = Add<AppBackgroundingMonitorContainer>(go);
			// On backgrounding, the reset acts on the speed slider's spring and on the slider
			// driver.
			Add<ResetPuckOnAppBackgroundedBehaviour>(go, "_backgroundingContainer", app, "_joystick", spring, "_driveBehaviour", sliders);
			go.SetActive(true);
			EngineLoop.Frame();
			// Speed is set and a frame runs, so the car is driving when the pause comes.
			speed.value = 0.6f;
			EngineLoop.Frame();
			Console.WriteLine("paused: driving on {0}", sliders.enabled);
			pause.SendReport();
			Console.WriteLine("  driving on {0}", sliders.enabled);
			resume.SendReport();
			Console.WriteLine("resumed: driving on {0}", sliders.enabled);
			// Set again after resuming, so the backgrounding reset has a value to clear.
			speed.value = 0.6f;
			Console.WriteLine("the app goes to the background while driving");
			EngineLoop.Pause(true);
			Console.WriteLine("  driving on {0}, puck at {1}", sliders.enabled, speed.value);
			EngineLoop.Pause(false);
			Console.WriteLine("the app comes back: driving on {0}", sliders.enabled);
			// Success needs driving back on after the app returns, with the speed slider at 0.
			return sliders.enabled && speed.value == 0f ? 0 : 1;
		}
	}
}
