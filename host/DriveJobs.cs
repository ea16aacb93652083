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
				yield return new Job("driveswitch", "driving turned off and on by reports and the app going away", DriveSwitch);
			}
		}

		/// <summary>The drive screen's controller over the connected car.</summary>
		public static DrivingControllerContainerBehaviour DriveScene(out LMQToyAdapterContainerBehaviour car)
		{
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
			var go = Inactive(name);
			var rect = go.AddComponent<RectTransform>();
			rect.sizeDelta = new Vector2(size, size);
			rect.position = new Vector3(x, y, 0f);
			return go;
		}

		public static PointerEventData Touch(float x, float y)
		{
			return new PointerEventData { pointerId = 1, position = new Vector2(x, y), pressPosition = new Vector2(x, y) };
		}

		public static int DragDrive(string[] args)
		{
			LMQToyAdapterContainerBehaviour car;
			var driving = DriveScene(out car);
			var cameraObject = new GameObject("Main Camera") { tag = "MainCamera" };
			cameraObject.AddComponent<Camera>();
			Add<MainCameraSingletonBehaviour>(cameraObject);
			var pad = Widget("TouchPad", 500f, 300f, 200f);
			var cameras = Add<MainCameraContainerBehaviour>(pad);
			var drag = Add<DragTouchBehaviour>(pad, "_cameraContainer", cameras);
			var puck = Widget("Puck", 500f, 300f, 40f);
			puck.transform.SetParent(pad.transform);
			var joystick = Add<JoystickBehaviour>(pad, "_dragBehaviour", drag, "_puckObject", puck.transform, "_wheelRadius", 100f, "_puckRadius", 20f);
			joystick.PositionChanged += (s, e) => ConnectionJobs.Print("puck at " + puck.transform.position);
			var heading = Add<AutoHeadingAdjustmentBehaviour>(pad);
			Add<DriveWithDragTouchBehaviour>(pad, "_dragTouch", drag, "_drivingControlBehaviour", driving, "_autoHeadingBehaviour", heading);
			pad.SetActive(true);
			EngineLoop.Frame();
			var mark = CoreStub.Count;
			Console.WriteLine("finger down in the middle of the pad, then up and to the right");
			var touch = Touch(500f, 300f);
			drag.OnPointerDown(touch);
			foreach (var point in new[] { new Vector2(510f, 330f), new Vector2(540f, 380f), new Vector2(580f, 400f) })
			{
				touch.position = point;
				drag.OnDrag(touch);
				EngineLoop.Frame();
			}
			Console.WriteLine("finger up");
			drag.OnPointerUp(touch);
			EngineLoop.Frame();
			var sent = SdkJobs.Settle(mark).Where(t => t.StartsWith("c:absyawsteer")).Distinct().ToList();
			return sent.Count > 2 && sent.Last().Contains("speed=0;") ? 0 : 1;
		}

		public static int SliderDrive(string[] args)
		{
			LMQToyAdapterContainerBehaviour car;
			var driving = DriveScene(out car);
			var go = Inactive("Sliders");
			var speed = Add<Slider>(Widget("Speed", 100f, 300f, 200f));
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
			spring.OnPointerDown(Touch(100f, 300f));
			speed.value = 0.8f;
			steering.value = -0.5f;
			EngineLoop.Frame();
			spring.OnPointerUp(Touch(100f, 350f));
			Console.WriteLine("speed slider let go: it springs back to {0}", speed.value);
			EngineLoop.Frame();
			Console.WriteLine("sliders turned off");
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
			EngineLoop.RunFor(0.5f);
			var mark = CoreStub.Count;
			foreach (var button in new IPointerDownHandler[] { boost, drift, flip, reverse })
			{
				Console.WriteLine(button.GetType().Name + " held, then let go");
				button.OnPointerDown(Touch(0f, 0f));
				EngineLoop.RunFor(0.5f);
				((IPointerUpHandler)button).OnPointerUp(Touch(0f, 0f));
				EngineLoop.RunFor(0.5f);
			}
			var sent = SdkJobs.Settle(mark);
			return sent.Count == 4 && driving.SpeedScale == 0.8f ? 0 : 1;
		}

		public static int DriveSwitch(string[] args)
		{
			LMQToyAdapterContainerBehaviour car;
			var driving = DriveScene(out car);
			var go = Inactive("DriveScreen");
			var speed = Add<Slider>(go);
			speed.minValue = -1f;
			var steering = Add<Slider>(Inactive("Steering", go));
			steering.minValue = -1f;
			var sliders = Add<DriveWithSlidersBehaviour>(go, "_drivingControllerContainer", driving, "_speedSlider", speed, "_steeringSlider", steering);
			var spring = Add<JoystickSliderBehaviour>(go, "_slider", speed);
			var pause = Add<SendReportBehaviour>(go);
			var resume = Add<SendReportBehaviour>(go);
			Add<DrivingEnablerControllerBehaviour>(go, "_driveBehaviour", sliders, "_driveDisablingEvents", new AbstractMonitorBehaviour[] { pause }, "_driveEnablingEvents", new AbstractMonitorBehaviour[] { resume });
			var app = Add<AppBackgroundingMonitorContainer>(go);
			Add<ResetPuckOnAppBackgroundedBehaviour>(go, "_backgroundingContainer", app, "_joystick", spring, "_driveBehaviour", sliders);
			go.SetActive(true);
			EngineLoop.Frame();
			speed.value = 0.6f;
			EngineLoop.Frame();
			Console.WriteLine("paused: driving on {0}", sliders.enabled);
			pause.SendReport();
			Console.WriteLine("  driving on {0}", sliders.enabled);
			resume.SendReport();
			Console.WriteLine("resumed: driving on {0}", sliders.enabled);
			speed.value = 0.6f;
			Console.WriteLine("the app goes to the background while driving");
			EngineLoop.Pause(true);
			Console.WriteLine("  driving on {0}, puck at {1}", sliders.enabled, speed.value);
			EngineLoop.Pause(false);
			Console.WriteLine("the app comes back: driving on {0}", sliders.enabled);
			return sliders.enabled && speed.value == 0f ? 0 : 1;
		}
	}
}
