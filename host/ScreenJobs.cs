/*
 * Builds the app's screens in code, drives them through a stepped engine loop, prints what each
 * screen shows and returns 0 when the observed state matches the expected values or 1 when it does
 * not. All lists the jobs, each pairing a name and a description with the method that runs it.
 * BuildConnectionScreen wires the connection screen and its update flow, and ConnectScreen and
 * ConnectButton both start from it. Run advances time in tenth-of-a-second steps, playing the
 * car's and the user's part. The other jobs assemble their own objects and act through reports,
 * slider values, pointer events and scene loads. State is shared through PlayerPrefsAdapter keys,
 * CoreStub values, an environment variable and the engine's scene list, so each job sets what it
 * relies on before it starts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AssemblyCSharp;
using Cars.Connection.Strategies;
using Cars.ModulePresentation.SceneModules;
using Cars.SceneManagement;
using Cars.Racing;
using Cars.ToyUpdate;
using Cars.ToyUpdate.Strategies;
using Cars.UI;
using Cars.UI.ConnectionUI;
using Cars.UI.DriveScene;
using Cars.AnimatorUtilities;
using ModulePresentationV2;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ValneRen;
using static Host.SceneBuilder;

namespace Host
{
	/// <summary>The app's screens (Cars.UI): the connection and update screen and its button.</summary>
	public static class ScreenJobs
	{
		/// <summary>
		/// Yields the jobs lazily in a fixed order. Each Job gets a short name, a plain-text
		/// summary of what it checks, and a method that takes the arguments and returns an exit
		/// code: 0 when every check passed, 1 otherwise.
		/// </summary>
		public static IEnumerable<Job> All
		{
			get
			{
				yield return new Job("connectscreen", "the connection screen: terms first, then find the car, update it (the car's Wi-Fi popup), go to the drive screen", ConnectScreen);
				yield return new Job("drivescreen", "the drive screen: its state's controls, the map and its tabs kept across visits, joystick or RC controls", DriveScreen);
				yield return new Job("raceflow", "a track's race info panel, the countdown then the race, the result screen with its trophy", RaceFlow);
				yield return new Job("carstatus", "the steering wheel follows the finger, the battery slider, the car's versions and the app's", CarStatus);
				yield return new Job("uiglue", "UI sounds, the screen kept awake, the main camera, and what the screens do on a report, a dropdown, a slider or a page", UiGlue);
				yield return new Job("connectbutton", "the connect button's colour, caption and progress through the updates; the update animation's colours", ConnectButton);
			}
		}

		/// <summary>The connection screen as its scene holds it, with the update flow behind it.</summary>
		public sealed class ConnectionScreen
		{
			/// <summary>
			/// The content scene from ContentJobs.Build. Its Root, Assets, Data, Car,
			/// FetchAndDownload, ConnectionEvent, Languages, Downloader and FetchManager feed the
			/// components wired below, and Run reads the car's state and network name from it.
			/// </summary>
			public ContentJobs.UpdateScene Scene;
			public UpdateManager Manager;
			public ToyAudioUpdateStrategy Audio;
			public ConnectionSceneController Controller;
			/// <summary>
			/// The report the controller monitors as the location permission being granted.
			/// ConnectScreen also sends it a second time as the user's tap that leads to the drive
			/// scene.
			/// </summary>
			public SendReportBehaviour Permission;
			public GameObject AnimationController;
			public ConnectionButtonStateUpdater Button;
			/// <summary>
			/// The connect button's own reporter, wired into the button state updater.
			/// ConnectButton sends it as the user's tap on start.
			/// </summary>
			public SendReportBehaviour ButtonPress;
			public Animator ButtonAnimator;
			public Animator DescriptionAnimator;
			/// <summary>
			/// The description animator's off reporter. Run sends it whenever the description
			/// animator's "on" bool is false, which stands in for the end of the fade.
			/// </summary>
			public SendReportBehaviour DescriptionOff;
			public Text Description;
			public Slider Fill;
			public Text Percentage;
			/// <summary>
			/// Set by the log hook in BuildConnectionScreen when the audio update logs "GETTING
			/// LAST AUDIO BLOCK", and cleared by Run once it has answered. This makes each request
			/// get exactly one reply.
			/// </summary>
			public bool AudioWaiting;
		}

		/// <summary>
		/// The order matters. The content service, the published content, the voice image file and
		/// the localization sheet are all in place before any component that reads them exists. The
		/// scene manager is started and the popup scene registered before the controller that opens
		/// PopupGeneral is built. Every component goes on inactive objects, so nothing starts until
		/// a job activates the controller's object.
		/// </summary>
		public static ConnectionScreen BuildConnectionScreen()
		{
			ContentJobs.Service();
			var screen = new ConnectionScreen();
			// The scene is stored on the screen and kept in a local in one step, because most of
			// the wiring below reads its members.
			var scene = screen.Scene = ContentJobs.Build(false, "nordicversion", "2.180", "stversion", "1.8.150", "batterystate", "charging");
			ContentJobs.PublishAll(77);
			File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "AudioImage.bin"), ContentJobs.PublishVoice("English", 1234));
			// File.WriteAllText does not create missing folders, so the LMQ_App folder is created
			// first.
			Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "LMQ_App"));
			File.WriteAllText(Path.Combine(Application.persistentDataPath, "LMQ_App", "LocalizationSheet.txt"), ContentJobs.Sheet);
			GraphJobs.StartSceneManager();
			GraphJobs.RegisterPopupScene();
			var util = Add<ToyAudioImageUtil>(scene.Root, "_assetManager", scene.Assets);
			// The array order is firmware, animation, then audio. The cast two lines down takes
			// index 2 and relies on the audio strategy staying last. The audio strategy alone gets
			// the image utility from the scene's assets.
			var strategies = new AbstractUpdateStrategy[] { UpdateJobs.Strategy<FirmwareUpdateStrategy>(scene), UpdateJobs.Strategy<AnimationUpdateStrategy>(scene),
				UpdateJobs.Strategy<ToyAudioUpdateStrategy>(scene, "_imageUtil", util) };
			screen.Audio = (ToyAudioUpdateStrategy)strategies[2];
			// The flag is combined with |=, so later log lines with other text leave it set. Only
			// Run resets it after replying.
			UnityEngine.Debug.Logged += (text, type) => screen.AudioWaiting |= text == "GETTING LAST AUDIO BLOCK";
			// The object starts inactive so that the update manager, the controller and the button
			// updater added to it do not run until ConnectScreen or ConnectButton calls
			// SetActive(true).
			var go = Inactive("ConnectionScreen");
			screen.Manager = Add<UpdateManager>(go, "_connectionStrategy", Add<ClosestToyConnectionStrategy>(go), "_toyData", scene.Data, "_fetchDownload", scene.FetchAndDownload,
				"_updateStrategies", strategies, "_connectionEvent", scene.ConnectionEvent, "_supportedLanguageData", scene.Languages);
			// The terms prefab gets a module and a pref setter that writes LegalAccepted as true
			// when the prefab's own report fires. ConnectScreen finds the shown clone and sends
			// that report as the user's acceptance. The same module is the view prefab of the
			// first-run factory given to the controller.
			var terms = EngineLoop.Prefab("Terms");
			Add<ModuleBehaviour>(terms);
			Add<Cars.Utils.SetBoolSytavanPrefOnReported>(terms, "_monitor", Add<SendReportBehaviour>(terms), "_sytavanPrefKey", "LegalAccepted", "_valueToSet", true);
			screen.Permission = Add<SendReportBehaviour>(go);
			// Starts inactive. ConnectScreen later checks activeSelf to see whether the controller
			// switched it on after the updates.
			screen.AnimationController = Inactive("ToyAnimationController");
			// The _legalAcceptedPref key must match the key in the pref setter above and the one
			// the jobs set. The three UnityEvents are created fresh here so that ConnectScreen can
			// add listeners to them.
			screen.Controller = Add<ConnectionSceneController>(go, "_toyData", scene.Data, "_permissionGrantedMonitor", screen.Permission, "_updateManager", screen.Manager,
				"_audioUpdateStrategy", screen.Audio, "_genPopupModuleFactory", Add<PopupGeneralSceneModuleFactoryBehaviour>(go, "_sceneName", "PopupGeneral"),
				"_sceneManager", Add<SceneManagerContainerBehaviour>(go), "_bundleDownloader", scene.Downloader, "_transitionSceneName", "Transition", "_mainDriveSceneName", "Drive",
				"wifiPopupHeaderLocKey", "connect_wifi_header", "wifiPopupMessageLocKey", "connect_wifi_message", "wifiPopupButtonLocKey", "gen_ok", "_legalAcceptedPref", "LegalAccepted",
				"_ftueModuleFactory", Add<ModuleFactoryBehaviour>(go, "_viewPrefab", terms.GetComponent<ModuleBehaviour>()), "_toyAnimationControllerObject", screen.AnimationController,
				"LookingForToy", new UnityEvent(), "CheckingForUpdates", new UnityEvent(), "GoingToDriveScene", new UnityEvent());
			// The button animator sits on the screen object itself. ConnectButton reads its bools
			// "press", "yellow", "red", "blue" and "start" to describe the button.
			screen.ButtonAnimator = Add<Animator>(go);
			screen.DescriptionAnimator = Add<Animator>(Inactive("Description", go));
			screen.DescriptionOff = Add<SendReportBehaviour>(go);
			screen.Description = Add<Text>(Inactive("DescriptionText", go));
			// Links the button animator, the description's animator and text, and an on and an off
			// reporter for the description. The button state updater below drives all of them
			// through this controller.
			var animatorController = Add<ConnectionButtonAnimatorController>(go, "_animator", screen.ButtonAnimator, "_descAnimator", screen.DescriptionAnimator,
				"_descriptionText", screen.Description, "_descOnReporter", Add<SendReportBehaviour>(go), "_descOffReporter", screen.DescriptionOff);
			screen.Fill = Add<Slider>(Inactive("Fill", go));
			screen.Percentage = Add<Text>(Inactive("Percentage", go));
			screen.ButtonPress = Add<SendReportBehaviour>(go);
			// Several states share a caption key. Looking and connecting both use connect_looking.
			// Fetch, download and network errors all use connect_network. Repairs and firmware use
			// connect_firmware, and Bluetooth-off and disconnected use connect_disconnected. The
			// caption alone therefore cannot tell these states apart.
			screen.Button = Add<ConnectionButtonStateUpdater>(go, "_connectionEvent", scene.ConnectionEvent, "_animatorController", animatorController, "_updateManager", screen.Manager,
				"_fetchAndDownload", scene.FetchAndDownload, "_fillSlider", screen.Fill, "_lookingForToysLocKey", "connect_looking", "_connectingLocKey", "connect_looking",
				"_downloadingLocKey", "connect_downloading", "_criticalErrorFetchLocKey", "connect_network", "_criticalErrorDownloadLocKey", "connect_network",
				"_makingCriticalRepairsLocKey", "connect_firmware", "_updatingFirmwareLocKey", "connect_firmware", "_updatingAudioLocKey", "connect_audio",
				"_settingUpForAudioUpdate", "connect_audio_setup", "_updatingAnimationsLocKey", "connect_animations", "_checkingForUpdatesLocKey", "connect_checking",
				"_bluetoothDisabledLocKey", "connect_disconnected", "_disconnectedLocKey", "connect_disconnected", "_networkErrorLocKey", "connect_network", "_toyData", scene.Data,
				"_downloadBehaviour", scene.Downloader, "_fetchManager", scene.FetchManager, "_slowInternetText", Add<Text>(Inactive("SlowInternet", go)),
				"_percentageText", screen.Percentage, "_buttonReporter", screen.ButtonPress);
			// Both builders only print. Loading Transition or Drive therefore changes just the
			// active scene's name, which is all ConnectScreen checks.
			SceneManager.RegisterBuilder("Transition", () => Console.WriteLine("  scene: Transition"));
			SceneManager.RegisterBuilder("Drive", () => Console.WriteLine("  scene: Drive"));
			return screen;
		}

		/// <summary>Runs the screen as the phone and the car do: the car advertises while nothing is
		/// linked and reports its last audio block once the voice update has looked for it, and the
		/// description's fade ends; the user taps OK on a popup when asked.</summary>
		public static bool Run(ConnectionScreen screen, Func<bool> until, float seconds)
		{
			// The loop checks until before each 0.1-second step. For example, 240 seconds allows
			// about 2400 steps, each ending with EngineLoop.RunFor(0.1f).
			for (var t = 0f; t < seconds; t += 0.1f)
			{
				if (until())
					return true;
				// While the car is not handshook, it advertises when the elapsed time in tenths is
				// a multiple of five: at t of 0, 0.5, 1.0 and so on. This makes about one
				// advertisement per half second.
				if (screen.Scene.Car.State != Sytavan.ToyState.Handshook && (int)(t * 10) % 5 == 0)
					CoreStub.Push("advertise");
				// Two frames after the audio update asks for the last block, the car's reply is
				// pushed and the flag is cleared so the reply is not sent twice.
				if (screen.AudioWaiting)
				{
					screen.AudioWaiting = false;
					EngineLoop.Frames(2);
					UpdateJobs.ReportLastAudioBlock();
				}
				if (!screen.DescriptionAnimator.GetBool("on"))
					screen.DescriptionOff.SendReport();
				// While a general popup exists, the car's network name is put in CARS_WIFI_SSID
				// and AppJobs.Popup(false) is called on every step. Callers clear the variable
				// after Run returns.
				if (UnityEngine.Object.FindObjectOfType<Cars.ModulePresentations.SceneModules.PopupGeneralSceneModuleBehaviour>() != null)
				{
					Environment.SetEnvironmentVariable("CARS_WIFI_SSID", screen.Scene.Data.NetworkName);
					Console.WriteLine("  popup: " + AppJobs.Popup(false) + "; the user joins the car's Wi-Fi and taps OK");
				}
				EngineLoop.RunFor(0.1f);
			}
			// Checking once more after the last step means a condition met during the final RunFor
			// still counts as success.
			return until();
		}

		/// <summary>
		/// Plays a first start. The terms show because LegalAccepted is false; the user accepts
		/// them and grants the permission. Run then waits up to 240 seconds for UpdatesComplete,
		/// and a second permission report should move the app to the Drive scene.
		/// </summary>
		public static int ConnectScreen(string[] args)
		{
			var screen = BuildConnectionScreen();
			var controller = screen.Controller;
			controller.LookingForToy.AddListener(() => ConnectionJobs.Print("looking for the car"));
			controller.CheckingForUpdates.AddListener(() => ConnectionJobs.Print("checking for updates"));
			controller.GoingToDriveScene.AddListener(() => ConnectionJobs.Print("going to the drive screen"));
			var updated = false;
			// The flag is set from the update manager's event, not from the controller's
			// GoingToDriveScene. Run's stop condition reads this flag.
			screen.Manager.UpdatesComplete += (s, e) => updated = true;
			Console.WriteLine("first start: the terms are not accepted yet");
			// Clearing the pref before activation makes the controller take the first-run path
			// through the terms module.
			PlayerPrefsAdapter.SetBool("LegalAccepted", false);
			screen.Controller.gameObject.SetActive(true);
			EngineLoop.Frames(3);
			// The terms module is looked up by its clone name, so termsShown is false if the
			// module never opened. In that case no acceptance report is sent.
			var terms = UnityEngine.Object.FindObjectsOfType<ModuleBehaviour>().FirstOrDefault(v => v.name == "Terms(Clone)");
			Console.WriteLine("  shown: " + string.Join(", ", BaseJobs.Views()));
			Console.WriteLine("the user accepts them and grants the location permission");
			var termsShown = terms != null;
			// Sending the prefab's report fires the pref setter wired in BuildConnectionScreen,
			// which writes LegalAccepted as true. The next line reads that write back.
			if (termsShown)
				terms.GetComponent<SendReportBehaviour>().SendReport();
			var accepted = PlayerPrefsAdapter.GetBool("LegalAccepted");
			Console.WriteLine("  accepted: " + accepted);
			screen.Permission.SendReport();
			Run(screen, () => updated, 240f);
			Environment.SetEnvironmentVariable("CARS_WIFI_SSID", null);
			Console.WriteLine("updates complete: {0}; the car's animation controller is on: {1}; the car: animations {2}, last sound at block {3}",
				updated, screen.AnimationController.activeSelf, CoreStub.Get("animationcrc"), CoreStub.Get("lastfile"));
			Console.WriteLine("the user taps the button again");
			// After the updates, the same permission report acts as the user's tap. The five
			// frames give the controller time to load Drive through the registered builder.
			screen.Permission.SendReport();
			EngineLoop.Frames(5);
			var drive = SceneManager.GetActiveScene().name;
			Console.WriteLine("  active scene: " + drive);
			// The job passes only if all six hold: the terms were shown, the terms were accepted,
			// the updates completed, the animation controller is on, the car's lastfile is "2",
			// and the active scene is Drive.
			return termsShown && accepted && updated && screen.AnimationController.activeSelf && CoreStub.Get("lastfile") == "2" && drive == "Drive" ? 0 : 1;
		}

		/// <summary>
		/// Watches the connect button through a network failure and recovery. It starts offline and
		/// waits for a red "No network" state. It then goes online, waits for the updates, taps
		/// start, and finally checks the update animation on its own.
		/// </summary>
		public static int ConnectButton(string[] args)
		{
			var screen = BuildConnectionScreen();
			// Unlike ConnectScreen, the terms are marked accepted beforehand, so this flow goes
			// straight to looking for the car.
			PlayerPrefsAdapter.SetBool("LegalAccepted", true);
			var states = new[] { "press", "yellow", "red", "blue", "start" };
			var last = "";
			// Describes the button as the set animator bools joined by "+", or "on" when none is
			// set. This is followed by the quoted description, the fill as a whole percent and the
			// percentage text. For example, red alone with an empty fill gives a line starting
			// red, "No network", 0.
			Func<string> shown = () => string.Format("{0}, \"{1}\", {2:P0} {3}", string.Join("+", states.Where(screen.ButtonAnimator.GetBool).DefaultIfEmpty("on")),
				screen.Description.text, screen.Fill.value, screen.Percentage.text);
			var seen = new List<string>();
			// Prints only when the description changes but records every sample. As a result, seen
			// also holds repeats, and last is always the latest sample.
			Action watch = () =>
			{
				var now = shown();
				if (now != last)
					ConnectionJobs.Print(now);
				last = now;
				seen.Add(now);
			};
			ContentJobs.Online(false);
			screen.Controller.gameObject.SetActive(true);
			EngineLoop.Frames(2);
			watch();
			Console.WriteLine("offline, the location permission is granted");
			screen.Permission.SendReport();
			var updated = false;
			screen.Manager.UpdatesComplete += (s, e) => updated = true;
			// Stops as soon as any recorded sample starts with a red "No network" state, or after
			// 30 seconds. watch runs inside the condition, so it samples once per step.
			Run(screen, () => { watch(); return seen.Any(x => x.StartsWith("red, \"No network\"")); }, 30f);
			Console.WriteLine("the network is back");
			ContentJobs.Online(true);
			Run(screen, () => { watch(); return updated; }, 240f);
			Environment.SetEnvironmentVariable("CARS_WIFI_SSID", null);
			EngineLoop.Frames(2);
			watch();
			Console.WriteLine("the user taps start");
			screen.ButtonPress.SendReport();
			EngineLoop.Frames(2);
			watch();
			var animation = UpdateAnimation();
			// The job passes only if all of these were seen: the red network error, an "Updating
			// animations" caption and a blue state. In addition, the last sample must start with
			// "on," (no state bool set after the tap), and UpdateAnimation must return true.
			return seen.Any(x => x.StartsWith("red, \"No network\"")) && seen.Any(x => x.Contains("Updating animations")) && seen.Any(x => x.StartsWith("blue"))
				&& last.StartsWith("on,") && animation ? 0 : 1;
		}

		/// <summary>The update animation: each report takes it to its colour with its caption.</summary>
		private static bool UpdateAnimation()
		{
			var go = Inactive("UpdateAnimation");
			var animator = Add<Animator>(go);
			var info = Add<Text>(Inactive("Info", go));
			var controller = Add<UpdateAnimationController>(go, "_animator", animator, "_infoText", info);
			var reports = new List<SendReportBehaviour>();
			// One reporter per state, in the order Yellow, Red, Blue, Start. The Start state uses
			// the update_ready caption, and the other three use connect_checking.
			foreach (var state in new[] { UpdateAnimationControllerState.Yellow, UpdateAnimationControllerState.Red, UpdateAnimationControllerState.Blue, UpdateAnimationControllerState.Start })
			{
				var report = Add<SendReportBehaviour>(go);
				Add<SetUpdateAnimationControllerOnReportedBehaviour>(go, "_monitor", report, "_updateAnimController", controller, "_goToState", state,
					"_textInfoLocKey", state == UpdateAnimationControllerState.Start ? "update_ready" : "connect_checking");
				reports.Add(report);
			}
			go.SetActive(true);
			EngineLoop.Frame();
			var triggers = new List<string>();
			foreach (var report in reports)
			{
				report.SendReport();
				// Finds the first trigger that is set, checking in the order Red, Yellow, Blue,
				// Start. The trigger is reset straight away so the next report's lookup sees only
				// its own trigger.
				var trigger = new[] { "Red", "Yellow", "Blue", "Start" }.First(animator.GetBool);
				animator.ResetTrigger(trigger);
				triggers.Add(trigger + " \"" + info.text + "\"");
			}
			Console.WriteLine("the update animation: " + string.Join(", ", triggers));
			// The expected sequence has the three colours captioned "Checking for updates" and
			// Start captioned "Ready to drive", in the order the reports were sent.
			return string.Join(",", triggers) == "Yellow \"Checking for updates\",Red \"Checking for updates\",Blue \"Checking for updates\",Start \"Ready to drive\"";
		}
	
		/// <summary>The drive screen's scene: the controls of each drive state, the map with three tabs,
		/// the race button and the controls setting.</summary>
		private static void RegisterDriveScene(Dictionary<string, object> parts)
		{
			// The builder runs on every load of Drive. Each load makes a new DriveScreen root and
			// overwrites the entries in parts, so DriveView always inspects the most recent copy.
			SceneManager.RegisterBuilder("Drive", () =>
			{
				var root = Inactive("DriveScreen");
				var data = Add<DriveSceneDataContainerBehaviour>(root);
				var toMap = Add<SendReportBehaviour>(Inactive("MapButton", root));
				var toDrive = Add<SendReportBehaviour>(Inactive("BackButton", root));
				var race = Add<SendReportBehaviour>(Inactive("RaceButton", root));
				var animator = Add<Animator>(root);
				// The map button leads to the map (the "gps" bool) and the back button leads to
				// the drive view. Each direction takes an array of monitors.
				var transition = Add<DriveToGPSTransitionBehaviour>(root, "_mainAnimator", animator, "_onBoolName", "on", "_gpsBoolName", "gps",
					"_toGPSMonitors", new AbstractMonitorBehaviour[] { toMap }, "_toDriveMonitors", new AbstractMonitorBehaviour[] { toDrive });
				Add<SetDriveSceneDriveStateOnReported>(root, "_monitor", race, "_driveStateManagerContainer", data, "_state", DriveState.Racing);
				// Builds one field/value list per drive state: the state and an array holding one
				// inactive object named after it, such as FreeDriveControls. Items takes the
				// owning type, the item name DriveStateUI and these lists.
				var controls = new[] { DriveState.FreeDrive, DriveState.Racing, DriveState.Performance }.Select(state => new object[] { "_state", state, "_objects", new[] { Inactive(state + "Controls", root) } }).ToArray();
				Add<DriveSceneUISetupBehaviour>(root, "_driveSceneStateManager", data, "_transitioner", transition, "_driveStateObjects", Items(typeof(DriveSceneUISetupBehaviour), "DriveStateUI", controls));
				var tabs = new[] { GpsState.Home, GpsState.Racing, GpsState.PitStop }.Select(state => new object[] { "_state", state, "_tab", Tab(root, state + "Tab") }).ToArray();
				Add<GpsStateControllerBehaviour>(root, "_driveSceneStateManager", data, "_tabs", Items(typeof(GpsStateControllerBehaviour), "GpsTab", tabs));
				var joystick = Inactive("Joystick", root);
				var rc = Inactive("RcControls", root);
				var setting = Add<Slider>(Inactive("ControlsSetting", root));
				// The pref key RcControls must match the one DriveScreen sets. The setting slider
				// chooses between the joystick object and the RC controls object.
				Add<DriveControlsSettingsBehaviour>(root, "_rcControlKey", "RcControls", "_settingsSlider", setting, "_sytavanJoystick", joystick, "_rcControls", rc);
				parts["map"] = toMap;
				parts["back"] = toDrive;
				parts["race"] = race;
				parts["animator"] = animator;
				parts["setting"] = setting;
				parts["root"] = root;
				// Activating last means every component on the root has its fields set before it
				// starts.
				root.SetActive(true);
			});
		}

		/// <summary>
		/// Builds a summary line in four parts: "map" or "drive view" from the animator's gps bool;
		/// the active children named Joystick or ending in Controls (RcControls matches); the tabs
		/// whose toggle is on; and the shared data's GpsState.
		/// </summary>
		private static string DriveView(Dictionary<string, object> parts)
		{
			var root = (GameObject)parts["root"];
			var animator = (Animator)parts["animator"];
			var on = root.GetComponentsInChildren<Transform>().Select(t => t.gameObject).Where(g => g != root && g.activeSelf && (g.name.EndsWith("Controls") || g.name == "Joystick"))
				.Select(g => g.name);
			var tab = root.GetComponentsInChildren<TabStateBehaviour>().Where(t => t.Toggle.isOn).Select(t => t.name);
			return string.Format("{0}; shown: {1}; tab on: {2}; map tab {3}", animator.GetBool("gps") ? "map" : "drive view", string.Join(", ", on), string.Join(", ", tab),
				DriveSceneDataBehaviour.Instance.GpsState);
		}

		/// <summary>
		/// Opens Drive, goes to the map's racing tab, starts a race and picks RC controls. It then
		/// reloads Drive to check what the new copy of the scene keeps, and finally taps back to
		/// the drive view.
		/// </summary>
		public static int DriveScreen(string[] args)
		{
			EngineLoop.Reset();
			// RcControls starts false, so the first view shows the joystick and not the RC
			// controls.
			PlayerPrefsAdapter.SetBool("RcControls", false);
			var parts = new Dictionary<string, object>();
			RegisterDriveScene(parts);
			Console.WriteLine("the drive screen opens");
			SceneManager.LoadScene("Drive");
			EngineLoop.Frames(2);
			var first = DriveView(parts);
			ConnectionJobs.Print(first);
			Console.WriteLine("tap the map, then its racing tab");
			((SendReportBehaviour)parts["map"]).SendReport();
			EngineLoop.Frames(2);
			((GameObject)parts["root"]).GetComponentsInChildren<TabStateBehaviour>().First(t => t.name == "RacingTab").Toggle.isOn = true;
			EngineLoop.Frames(2);
			ConnectionJobs.Print(DriveView(parts));
			Console.WriteLine("start a race, and pick RC controls");
			((SendReportBehaviour)parts["race"]).SendReport();
			((Slider)parts["setting"]).value = 1f;
			Console.WriteLine("back on the drive screen after the race");
			// Reloading runs the builder again with a new root. The expected state afterwards
			// (map, racing controls, RC controls, racing tab) can only come from the shared drive
			// data and the RcControls pref, not from the old objects.
			SceneManager.LoadScene("Drive");
			EngineLoop.Frames(2);
			var back = DriveView(parts);
			ConnectionJobs.Print(back);
			Console.WriteLine("tap back to the drive view");
			((SendReportBehaviour)parts["back"]).SendReport();
			EngineLoop.Frames(2);
			var drive = DriveView(parts);
			ConnectionJobs.Print(drive);
			// The first view must match exactly. The view after the reload must show the map with
			// racing controls, RC controls and the racing tab. The last view only needs to start
			// with the drive view and the same controls.
			return first == "drive view; shown: FreeDriveControls, Joystick; tab on: HomeTab; map tab Home" &&
				back == "map; shown: RacingControls, RcControls; tab on: RacingTab; map tab Racing" && drive.StartsWith("drive view; shown: RacingControls, RcControls") ? 0 : 1;
		}
	
		/// <summary>A tab of the map, as the drive screen holds it.</summary>
		private static TabStateBehaviour Tab(GameObject parent, string name)
		{
			var tab = Inactive(name, parent);
			var animator = Add<Animator>(tab);
			// The toggle's animator uses the "on" parameter with states named On and Off. The
			// state-changed reporter lets the toggle behaviour follow its own transitions.
			var onAnimator = Add<ToggleOnAnimatorBehaviour>(tab, "_animator", animator, "_stateChangedReporter", Add<AnimatorStateChangedReporterBehaviour>(tab, "_animator", animator),
				"_onToggleParamName", "on", "_turnOnStateName", "On", "_turnOffStateName", "Off");
			return Add<TabStateBehaviour>(tab, "_toggleButton", Add<Toggle>(tab), "_animatorControl", onAnimator);
		}

		private static string Shown(GameObject root)
		{
			// Joins the text of every Text under the root that is active in the hierarchy and not
			// empty, in hierarchy order, with " / " between them.
			return string.Join(" / ", root.GetComponentsInChildren<Text>().Where(t => t.gameObject.activeInHierarchy && t.text != "").Select(t => t.text));
		}

		/// <summary>
		/// Walks a race from the map. It opens, cancels, reopens and closes the track's info panel,
		/// then presses Race to set the track and switch to racing. It dismisses the countdown,
		/// drives until the race ends, and checks the result screen with its trophy.
		/// </summary>
		public static int RaceFlow(string[] args)
		{
			var race = RaceJobs.BuildRace();
			// The sheet supplies English text for every loc key used below: the track name, the
			// track shape, the bonus, the three places and the win statement.
			DataJobs.LoadSheet(SdkServiceJobs.WriteFile("RaceSheet.txt", "Key,Type,Desc,English [en]\nnav_thomasville,Text,,Thomasville\ntrack_oval,Text,,Oval\n" +
				"bonus_boost,Text,,Boost for a bonus\nrace_first,Text,,1st!\nrace_second,Text,,2nd\nrace_third,Text,,3rd\nrace_thomasville_won,Text,,Thomasville is yours\n"));
			foreach (var field in new[] { "_trackImage", "_trophyImage" })
				Set(race.Track, field, new Sprite());
			Set(race.Track, "_trackName", "nav_thomasville");
			Set(race.Track, "_trackShapeLocKey", "track_oval");
			Set(race.Track, "_bonusDescriptionLocKey", "bonus_boost");
			Set(race.Track, "_achievementKey", "ThomasvilleTrophy");
			// The trophy value starts at 0 so the final check of 1 shows that the result screen
			// stored it.
			PlayerPrefsAdapter.SetFloat("ThomasvilleTrophy", 0f);
			var go = race.Root;
			var panel = Inactive("RaceInfo", go);
			var panelAnimator = Add<Animator>(panel);
			// State machine behaviours on TurningOn and TurningOff let the panel's state-changed
			// reporter see those states end. The panel's two exit reporters watch for exactly
			// that.
			panelAnimator.AddBehaviour<ReportStateEnterAndExitStateMachineBehaviour>("TurningOn");
			panelAnimator.AddBehaviour<ReportStateEnterAndExitStateMachineBehaviour>("TurningOff");
			var panelStates = Add<AnimatorStateChangedReporterBehaviour>(panel, "_animator", panelAnimator);
			var cancel = Add<SendReportBehaviour>(Inactive("Cancel", panel));
			var panelRace = Add<SendReportBehaviour>(Inactive("Race", panel));
			var homeTab = Add<SendReportBehaviour>(Inactive("HomeTabButton", panel));
			var racingTab = Tab(go, "RacingTab");
			// Three opponent and two maneuver images are created. The panel decides how many to
			// show, and the expected line counts 2 opponents and 1 maneuver.
			var info = Add<RaceInfoUIBehaviour>(panel, "_animator", panelAnimator,
				"_turnOnExitReporter", Add<ReportOnAnimatorStateExitedBehaviour>(panel, "_animatorStateChangedReporter", panelStates, "_stateName", "TurningOn"),
				"_turnOffExitReporter", Add<ReportOnAnimatorStateExitedBehaviour>(panel, "_animatorStateChangedReporter", panelStates, "_stateName", "TurningOff"),
				"_racingNavState", racingTab, "_raceTitleText", Add<Text>(Inactive("Title", panel)), "_trackTypeText", Add<Text>(Inactive("Type", panel)),
				"_bonusText", Add<Text>(Inactive("Bonus", panel)), "_trackImage", Add<Image>(Inactive("Track", panel)),
				"_opponentImages", Enumerable.Range(0, 3).Select(i => Add<Image>(Inactive("Opponent" + i, panel))).ToArray(),
				"_maneuverImages", Enumerable.Range(0, 2).Select(i => Add<Image>(Inactive("Maneuver" + i, panel))).ToArray(),
				"_raceButtonReporter", panelRace, "_cancelButtonReporter", cancel, "_navTabReporters", new AbstractMonitorBehaviour[] { homeTab });
			// Reads the drive scene data container from the race root built by RaceJobs.BuildRace.
			// Both the Race button's state setter and the countdown controller use it.
			var data = go.GetComponent<DriveSceneDataContainerBehaviour>();
			var trackPin = Add<SendReportBehaviour>(Inactive("TrackPin", go));
			Add<DisplayTrackInfoOnReported>(go, "_reporter", trackPin, "_raceUIBehaviour", info, "_trackData", race.Track);
			// The panel's Race report drives three things: this copies the panel's track to the
			// race manager, the next line sets the drive state to Racing, and the countdown
			// follows from the drive animator.
			Add<SetTrackDataFromRaceInfoUIOnReportedBehaviour>(go, "_reporter", panelRace, "_raceInfoUI", info, "_raceManager", race.Race);
			Add<SetDriveSceneDriveStateOnReported>(go, "_monitor", panelRace, "_driveStateManagerContainer", data, "_state", DriveState.Racing);
			var driveAnimator = Add<Animator>(Inactive("DriveStates", go));
			driveAnimator.AddBehaviour<ReportStateEnterAndExitStateMachineBehaviour>("Drive");
			var countdown = EngineLoop.Prefab("Countdown");
			Add<ModuleBehaviour>(countdown);
			var countdownFactory = Add<ModuleFactoryBehaviour>(go, "_viewPrefab", countdown.GetComponent<ModuleBehaviour>());
			// The countdown module opens when the drive animator leaves its Drive state.
			// Dismissing it is what starts the race.
			Add<RacingCountdownControllerBehaviour>(go, "_countDownModuleFactory", countdownFactory, "_animatorDriveStateReporter",
				Add<ReportOnAnimatorStateExitedBehaviour>(go, "_animatorStateChangedReporter", Add<AnimatorStateChangedReporterBehaviour>(go, "_animator", driveAnimator), "_stateName", "Drive"),
				"_raceManager", race.Race, "_driveSceneManager", data);
			go.SetActive(true);
			EngineLoop.Frame();
			// The panel's controller: its "on" bool leads through TurningOn to On, or through TurningOff to Off.
			Func<GameObject, string> tap = button =>
			{
				// Reading "on" right after the report gives the state the panel was just asked
				// for.
				button.GetComponent<SendReportBehaviour>().SendReport();
				var on = panelAnimator.GetBool("on");
				// Playing the transition state and then the end state makes the transition enter
				// and exit at once. That fires the exit reporters the panel waits on. When the
				// animator is already in the target state, nothing is played.
				if (!panelAnimator.GetCurrentAnimatorStateInfo(0).IsName(on ? "On" : "Off"))
				{
					panelAnimator.Play(on ? "TurningOn" : "TurningOff");
					panelAnimator.Play(on ? "On" : "Off");
				}
				// Returns "on" with the visible texts and the counts of active opponent and
				// maneuver images, or "off" with an empty text part.
				return string.Format("{0}: {1}; opponents {2}, maneuvers {3}", on ? "on" : "off", on ? Shown(panel) : "",
					panel.GetComponentsInChildren<Image>().Count(i => i.name.StartsWith("Opponent") && i.gameObject.activeSelf), panel.GetComponentsInChildren<Image>().Count(i => i.name.StartsWith("Maneuver") && i.gameObject.activeSelf));
			};
			Console.WriteLine("tap the track on the map");
			var opened = tap(trackPin.gameObject);
			ConnectionJobs.Print(opened);
			Console.WriteLine("cancel, open again, then another map tab");
			// Each of these four checks expects a specific result. Cancel must close the panel, so
			// cancelled must be false. The racing tab must stay on. Reopening must give exactly
			// the first line. The home tab must close the panel again.
			var cancelled = tap(cancel.gameObject).StartsWith("on");
			var tabBack = racingTab.Toggle.isOn;
			var reopened = tap(trackPin.gameObject) == opened;
			var closedByTab = !tap(homeTab.gameObject).StartsWith("on");
			ConnectionJobs.Print(string.Format("after cancel: {0}, racing tab {1}; open again: {2}; after the tab: {3}", cancelled ? "on" : "off", tabBack ? "on" : "off",
				reopened ? "on" : "off", closedByTab ? "off" : "on"));
			Console.WriteLine("the track tapped again");
			var shown = tap(trackPin.gameObject);
			ConnectionJobs.Print(shown);
			Console.WriteLine("the panel's Race button: it sets the race's track, the drive screen leaves its drive state, the countdown shows");
			panelRace.SendReport();
			// Prints the name of the race's track through the localization lookup, or "none" when
			// the Race button set no track.
			ConnectionJobs.Print("the race's track: " + (race.Race.TrackData == null ? "none" : I2.Loc.ScriptLocalization.Get(race.Race.TrackData.TrackName)));
			// Playing Drive and then Racing makes the Drive state exit, which is the signal the
			// countdown controller is wired to.
			driveAnimator.Play("Drive");
			driveAnimator.Play("Racing");
			EngineLoop.Frame();
			// Requires the countdown view to be open while the race has not started yet.
			var counting = BaseJobs.Views().Contains("Countdown(Clone)") && !race.Race.IsRacing;
			ConnectionJobs.Print("countdown shown, race not started: " + counting);
			// Dismisses the first ModuleBehaviour found, which is expected to be the open
			// countdown. Its dismissal should start the race.
			UnityEngine.Object.FindObjectOfType<ModuleBehaviour>().Dismiss();
			EngineLoop.Frame();
			ConnectionJobs.Print("countdown over, racing: " + race.Race.IsRacing);
			var started = race.Race.IsRacing;
			// Drives for at most 80 steps of DriveOn(1f, 0.07f), stopping as soon as the race is
			// no longer running.
			for (var i = 0; i < 80 && race.Race.IsRacing; i++)
				RaceJobs.DriveOn(1f, 0.07f);
			Console.WriteLine("the result screen");
			var result = Inactive("RaceOver");
			// The three texts and the trophy start inactive, so whatever shows afterwards was
			// switched on by the race-over behaviour.
			var texts = new[] { "Statement", "First", "Position" }.Select(n => { var t = Add<Text>(Inactive(n, result)); t.gameObject.SetActive(false); return t; }).ToArray();
			var trophy = Add<Image>(Inactive("Trophy", result));
			trophy.gameObject.SetActive(false);
			Add<RaceOverUIBehaviour>(result, "_driveSceneData", Add<DriveSceneDataContainerBehaviour>(result), "_trophyImage", trophy, "_statementText", texts[0],
				"_firstPositionText", texts[1], "_positionText", texts[2], "_firstLocKey", "race_first", "_secondLocKey", "race_second", "_thirdLocKey", "race_third",
				"_thomasvilleLoc", "race_thomasville_won");
			result.SetActive(true);
			EngineLoop.Frame();
			var shownResult = Shown(result);
			ConnectionJobs.Print(string.Format("{0}; trophy shown: {1}; trophy stored: {2}", shownResult, trophy.gameObject.activeSelf, PlayerPrefsAdapter.GetFloat("ThomasvilleTrophy")));
			// The job passes only if all of these hold: the panel line matches exactly, the
			// cancel, tab and reopen checks hold, the race's track is the track data, the
			// countdown came before the start, and the race started. The result must also read
			// "Thomasville is yours / 1st!" with the trophy shown and stored as 1.
			return opened == "on: Thomasville / Oval / Boost for a bonus; opponents 2, maneuvers 1" && !cancelled && tabBack && reopened && closedByTab && shown == opened && race.Race.TrackData == race.Track && counting && started &&
				shownResult == "Thomasville is yours / 1st!" && trophy.gameObject.activeSelf && PlayerPrefsAdapter.GetFloat("ThomasvilleTrophy") == 1f ? 0 : 1;
		}
	
		/// <summary>
		/// Checks four things on a connected car. A drag turns the steering wheel and releasing it
		/// returns it to zero. A battery drop moves the slider. The version texts show the car's
		/// and the app's versions.
		/// </summary>
		public static int CarStatus(string[] args)
		{
			Cars.ToyAdapter.LMQToyAdapterContainerBehaviour car;
			DriveJobs.DriveScene(out car);
			// Sets the car's ST version in the stub before connecting, so the version provider
			// collects this value.
			CoreStub.Set("stversion", "1.8.150");
			DriveJobs.MainCamera();
			var pad = DriveJobs.Widget("TouchPad", 500f, 300f, 200f);
			var drag = Add<Drive.DragTouchBehaviour>(pad, "_cameraContainer", Add<MainCameraContainerBehaviour>(pad));
			var wheel = Inactive("SteeringWheel", pad);
			Add<RotateImageWithDragTouchBehaviour>(pad, "_objectToRotate", wheel, "_dragTouch", drag);
			var status = Inactive("Status");
			var provider = Add<Cars.ToyData.ToyDataVersionProviderBehaviour>(status, "_lastResponseTimeout", 5f);
			var data = Add<Cars.ToyData.ToyDataVersionProviderBehaviourContainer>(status);
			var battery = Add<Cars.Sensors.ToyBatteryPercentageBehaviour>(status, "_pollSeconds", 5f);
			var slider = Add<Slider>(Inactive("Battery", status), "maxValue", 100f);
			Add<SetSliderOnBatteryPercentageReceivedBehaviour>(status, "_batteryPercentage", battery, "_slider", slider);
			var collected = false;
			provider.VersionsCollectionComplete += (s, e) => collected = true;
			pad.SetActive(true);
			status.SetActive(true);
			// Disconnecting and then connecting gives the version provider a fresh connection to
			// collect from. The wait ends on VersionsCollectionComplete or after 20 seconds.
			car.Disconnect();
			EngineLoop.Frames(2);
			ConnectionJobs.Connect(car);
			EngineLoop.RunUntil(() => collected, 20f);
			var angles = new List<float>();
			Console.WriteLine("finger down right of the middle, further right, then up");
			var touch = DriveJobs.Touch(550f, 300f);
			// Records the wheel's z angle after the press, after the drag further right, and after
			// the release. The check expects the first to be negative, the second lower still, and
			// the third exactly 0.
			drag.OnPointerDown(touch);
			angles.Add(wheel.transform.eulerAngles.z);
			touch.position = new Vector2(600f, 300f);
			drag.OnDrag(touch);
			EngineLoop.Frame();
			angles.Add(wheel.transform.eulerAngles.z);
			drag.OnPointerUp(touch);
			EngineLoop.Frame();
			angles.Add(wheel.transform.eulerAngles.z);
			ConnectionJobs.Print("wheel turned: " + string.Join(", ", angles.Select(a => a.ToString("F0"))));
			Console.WriteLine("the battery drops to 40%");
			var before = slider.value;
			CoreStub.Set("battery", "40");
			// Six seconds is longer than the five-second battery poll, so at least one poll reads
			// the new value of 40.
			EngineLoop.RunFor(6f);
			ConnectionJobs.Print(string.Format("slider {0} then {1}", before, slider.value));
			// The version texts are added only after collection finished, and one frame is then
			// run so they fill in from the provider's container.
			var texts = new[] { VersionType.Nordic, VersionType.ST, VersionType.MacAddress, VersionType.App }.Select(type =>
			{
				var text = Add<Text>(Inactive(type.ToString(), status));
				Add<SetTextFromToyDataVersionBehaviour>(text.gameObject, "_toyDataVersion", data, "_text", text, "_versionType", type);
				return text;
			}).ToList();
			EngineLoop.Frame();
			var shown = string.Join(", ", texts.Select(t => t.name + " " + t.text));
			ConnectionJobs.Print(shown);
			// The job passes only if the wheel angles behave as described, the slider goes from 87
			// to 40, and the version line matches exactly.
			return angles[0] < 0f && angles[1] < angles[0] && angles[2] == 0f && before == 87f && slider.value == 40f &&
				shown == "Nordic 3.12.0, ST 8.150.0, MacAddress C0:FF:EE:00:1A:2B, App 1.0.0" ? 0 : 1;
		}
	
		/// <summary>
		/// Wires small UI helpers onto one screen: sounds, a report with its listeners, a colour
		/// pulse, a language dropdown, a snapping throttle, page snapping, screen sleep and loading
		/// a settings scene. Each is checked through what it posted, set or loaded.
		/// </summary>
		public static int UiGlue(string[] args)
		{
			ConnectionJobs.BuildApp();
			// Clearing the posted list means the final count of four covers only this job's
			// sounds.
			AkSoundEngine.Posted.Clear();
			Add<Cars.ToyData.ToyDataVersionProviderBehaviour>(Inactive("ToyData"), "_lastResponseTimeout", 5f).gameObject.SetActive(true);
			GraphJobs.StartSceneManager();
			// The Settings builder adds its own camera tagged MainCamera. Counting cameras in the
			// Settings scene afterwards shows that it loaded.
			SceneManager.RegisterBuilder("Settings", () => new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>());
			var go = Inactive("Screen");
			// A main camera exists in the current scene before the singleton and the container
			// start, so the container has a camera to report at start.
			new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
			Add<MainCameraSingletonBehaviour>(go);
			var cameras = Add<MainCameraContainerBehaviour>(go);
			// Each sound's event ID comes from its name: length times 100 plus 1. For example,
			// "Click" gives 501 and "FreeRoam" gives 801.
			Func<string, AkAmbient> sound = name => Add<AkAmbient>(Inactive(name, go), "eventID", name.Length * 100 + 1);
			var data = Add<DriveSceneDataContainerBehaviour>(go);
			// The state is FreeDrive before activation, so the free-roam start sound plays along
			// with the opening sound.
			DriveSceneDataBehaviour.Instance.DriveSceneState = DriveState.FreeDrive;
			var button = Add<PlaySoundBehaviour>(go, "_sound", sound("Click"));
			Add<PlaySoundOnStartBehaviour>(go, "_sound", sound("Opening"));
			Add<PlaySoundOnStartIfFreeDriveModeBehaviour>(go, "_sound", sound("FreeRoam"), "_driveSceneStateManager", data);
			var report = Add<SendReportBehaviour>(Inactive("Done", go));
			// Wraps the Done reporter's Reported event. Both the ding sound and the Done button's
			// switch to non-interactive hang off this one wrapper.
			var wrapper = Add<Cars.SMConditions.EventHandlerWrapperBehaviour>(go, "_targetObject", report.gameObject, "_targetType",
				new TypeReferences.ClassTypeReference(typeof(SendReportBehaviour)), "_eventName", "Reported");
			Add<PlaySoundOnEventBehaviour>(go, "_eventHandler", wrapper, "_sound", sound("Ding"));
			var done = Add<Button>(Inactive("DoneButton", go));
			Add<SetButtonInteractivityOnEventBehaviour>(go, "_eventHandler", wrapper, "_button", done, "_interactive", false);
			var called = new List<string>();
			var function = new UnityEvent();
			function.AddListener(() => called.Add("method called"));
			Add<CallMethodOnMonitorReported>(go, "_monitor", report, "_function", function);
			var panel = Inactive("Panel", go);
			panel.SetActive(false);
			Add<SetGameObjectActiveOnReportedBehaviour>(go, "_monitor", report, "_object", panel, "_active", true);
			// Reports the number 7 when the Done report fires. Its listener adds "numeral 7" to
			// the called list.
			var numeral = Add<NumeralInputReporterBehaviour>(go, "_reportNumber", 7, "_monitor", report);
			numeral.Reported += (s, e) => called.Add("numeral " + e.Numeral);
			var glow = Add<Image>(Inactive("Glow", go));
			// Pulses the glow from transparent white to white over one second. The alpha sampled
			// half a second in must be above 0.
			Add<PulseColorOnMonitorReportedBehaviour>(go, "_monitor", report, "_image", glow, "_fromColor", new Color(1f, 1f, 1f, 0f), "_toColor", Color.white, "_time", 1f);
			var dropdown = Add<Dropdown>(Inactive("Language", go));
			Add<ReportOnDropDownValueChangedBehaviour>(go, "_dropDown", dropdown).Reported += (s, e) => called.Add("dropdown changed");
			// Dropdown index 1 maps to French in this list. The language-selection reporter then
			// adds the provider's pending language to the called list.
			var language = Add<Cars.Settings.SetToyLanguageFromDropDown>(go, "_dropDown", dropdown, "_toyDataVersionProvider", Add<Cars.ToyData.ToyDataVersionProviderBehaviourContainer>(go),
				"_languages", new List<string> { "English", "French" });
			Add<ReportOnLanguageSelectionBehaviour>(go, "_languageDropDown", language).Reported += (s, e) => called.Add("language chosen: " + Cars.ToyData.ToyDataVersionProviderBehaviour.Instance.PendingLanguage);
			var speed = Add<Slider>(Inactive("Throttle", go));
			var snap = Add<SnapSliderOnTouchEndedBehaviour>(go, "_slider", speed);
			var pages = Add<ScrollRect>(Inactive("Pages", go));
			var snapper = Add<Cars.UI.Layout.ScrollSnap>(pages.gameObject, "_scrollRect", pages, "_pageCount", 3);
			var dot = Add<Image>(Inactive("PageDot", go));
			Sprite on = new Sprite(), off = new Sprite();
			Add<SpriteToggleOnScrollSnapAtPage>(go, "_scrollSnap", snapper, "_image", dot, "_onSprite", on, "_offSprite", off, "_page", 2);
			// The check expects Screen.sleepTimeout to be -1, Unity's value for never sleeping.
			Add<DisableScreenSleepBehaviour>(go);
			var loader = Add<SendReportBehaviour>(Inactive("SettingsButton", go));
			Add<LoadSceneOnReportedBehaviour>(go, "_monitor", loader, "_sceneManagerBehaviour", Add<SceneManagerContainerBehaviour>(go), "_sceneName", "Settings");
			go.SetActive(true);
			EngineLoop.Frame();
			ConnectionJobs.Print("at start: sounds " + string.Join(", ", AkSoundEngine.Posted) + "; screen sleep " + Screen.sleepTimeout + "; main camera " + cameras.MainCamera.name);
			// Plays the click sound by hand. Together with the opening, free-roam and ding sounds,
			// this makes the four posts the check expects.
			button.PlaySound();
			Console.WriteLine("a report");
			report.SendReport();
			// Half a second catches the pulse mid-way, and the further two seconds let it finish.
			EngineLoop.RunFor(0.5f);
			var midPulse = glow.color.a;
			EngineLoop.RunFor(2f);
			ConnectionJobs.Print(string.Format("{0}; panel on: {1}; done button usable: {2}; glow {3:F1} then {4:F1}", string.Join(", ", called), panel.activeSelf, done.interactable, midPulse, glow.color.a));
			Console.WriteLine("French in the dropdown, the throttle let go at 0.7, the pages dragged to the end");
			dropdown.value = 1;
			speed.value = 0.7f;
			// Letting go of the throttle at 0.7 is expected to snap it to 0.
			snap.OnPointerUp(null);
			// A 2000-unit drag to the left is expected to reach the last of the three pages, where
			// the page dot shows its on sprite.
			pages.OnDrag(new UnityEngine.EventSystems.PointerEventData { delta = new Vector2(-2000f, 0f) });
			snapper.OnEndDrag(null);
			// Skip(2) drops the two entries the report added ("method called" and "numeral 7"), so
			// only the dropdown and language lines print here.
			ConnectionJobs.Print(string.Format("{0}; throttle {1}; page dot on: {2}", string.Join(", ", called.Skip(2)), speed.value, dot.sprite == on));
			Console.WriteLine("the settings scene loads");
			loader.SendReport();
			EngineLoop.Frames(2);
			var settings = UnityEngine.Object.FindObjectsOfType<Camera>().Count(c => c.gameObject.scene.name == "Settings");
			ConnectionJobs.Print("scenes loaded: " + SceneManager.GetActiveScene().name + (settings > 0 ? " and Settings" : "") + "; main camera " + cameras.MainCamera.name + "; sounds " + string.Join(", ", AkSoundEngine.Posted));
			// The job passes only if all of these hold: four sounds posted, screen sleep disabled,
			// the numeral and French entries present, the panel on, the Done button disabled, the
			// pulse seen mid-way, the throttle at 0, the page dot on, one Settings camera, and a
			// main camera still tagged MainCamera.
			return AkSoundEngine.Posted.Count == 4 && Screen.sleepTimeout == -1 && called.Contains("numeral 7") && called.Contains("language chosen: French") && panel.activeSelf &&
				!done.interactable && midPulse > 0f && speed.value == 0f && dot.sprite == on && settings == 1 && cameras.MainCamera.tag == "MainCamera" ? 0 : 1;
		}
	}
}
