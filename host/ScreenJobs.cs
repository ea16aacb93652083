using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AssemblyCSharp;
using Cars.Connection.Strategies;
using Cars.ModulePresentation.SceneModules;
using Cars.SceneManagement;
using Cars.ToyUpdate;
using Cars.ToyUpdate.Strategies;
using Cars.UI;
using Cars.UI.ConnectionUI;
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
		public static IEnumerable<Job> All
		{
			get
			{
				yield return new Job("connectscreen", "the connection screen: terms first, then find the car, update it (the car's Wi-Fi popup), go to the drive screen", ConnectScreen);
				yield return new Job("connectbutton", "the connect button's colour, caption and progress through the updates; the update animation's colours", ConnectButton);
			}
		}

		/// <summary>The connection screen as its scene holds it, with the update flow behind it.</summary>
		public sealed class ConnectionScreen
		{
			public ContentJobs.UpdateScene Scene;
			public UpdateManager Manager;
			public ToyAudioUpdateStrategy Audio;
			public ConnectionSceneController Controller;
			public SendReportBehaviour Permission;
			public GameObject AnimationController;
			public ConnectionButtonStateUpdater Button;
			public SendReportBehaviour ButtonPress;
			public Animator ButtonAnimator;
			public Animator DescriptionAnimator;
			public SendReportBehaviour DescriptionOff;
			public Text Description;
			public Slider Fill;
			public Text Percentage;
			public bool AudioWaiting;
		}

		public static ConnectionScreen BuildConnectionScreen()
		{
			ContentJobs.Service();
			var screen = new ConnectionScreen();
			var scene = screen.Scene = ContentJobs.Build(false, "nordicversion", "2.180", "stversion", "1.8.150", "batterystate", "charging");
			ContentJobs.PublishAll(77);
			File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "AudioImage.bin"), ContentJobs.PublishVoice("English", 1234));
			Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "LMQ_App"));
			File.WriteAllText(Path.Combine(Application.persistentDataPath, "LMQ_App", "LocalizationSheet.txt"), ContentJobs.Sheet);
			var managerObject = Inactive("SceneManager");
			Add<SceneManagerBehaviour>(managerObject);
			managerObject.SetActive(true);
			GraphJobs.RegisterPopupScene();
			var util = Add<ToyAudioImageUtil>(scene.Root, "_assetManager", scene.Assets);
			var strategies = new AbstractUpdateStrategy[] { UpdateJobs.Strategy<FirmwareUpdateStrategy>(scene), UpdateJobs.Strategy<AnimationUpdateStrategy>(scene),
				UpdateJobs.Strategy<ToyAudioUpdateStrategy>(scene, "_imageUtil", util) };
			screen.Audio = (ToyAudioUpdateStrategy)strategies[2];
			UnityEngine.Debug.Logged += (text, type) => screen.AudioWaiting |= text == "GETTING LAST AUDIO BLOCK";
			var go = Inactive("ConnectionScreen");
			screen.Manager = Add<UpdateManager>(go, "_connectionStrategy", Add<ClosestToyConnectionStrategy>(go), "_toyData", scene.Data, "_fetchDownload", scene.FetchAndDownload,
				"_updateStrategies", strategies, "_connectionEvent", scene.ConnectionEvent, "_supportedLanguageData", scene.Languages);
			var terms = EngineLoop.Prefab("Terms");
			Add<ModuleBehaviour>(terms);
			screen.Permission = Add<SendReportBehaviour>(go);
			screen.AnimationController = Inactive("ToyAnimationController");
			screen.Controller = Add<ConnectionSceneController>(go, "_toyData", scene.Data, "_permissionGrantedMonitor", screen.Permission, "_updateManager", screen.Manager,
				"_audioUpdateStrategy", screen.Audio, "_genPopupModuleFactory", Add<PopupGeneralSceneModuleFactoryBehaviour>(go, "_sceneName", "PopupGeneral"),
				"_sceneManager", Add<SceneManagerContainerBehaviour>(go), "_bundleDownloader", scene.Downloader, "_transitionSceneName", "Transition", "_mainDriveSceneName", "Drive",
				"wifiPopupHeaderLocKey", "connect_wifi_header", "wifiPopupMessageLocKey", "connect_wifi_message", "wifiPopupButtonLocKey", "gen_ok", "_legalAcceptedPref", "LegalAccepted",
				"_ftueModuleFactory", Add<ModuleFactoryBehaviour>(go, "_viewPrefab", terms.GetComponent<ModuleBehaviour>()), "_toyAnimationControllerObject", screen.AnimationController,
				"LookingForToy", new UnityEvent(), "CheckingForUpdates", new UnityEvent(), "GoingToDriveScene", new UnityEvent());
			screen.ButtonAnimator = Add<Animator>(go);
			screen.DescriptionAnimator = Add<Animator>(Inactive("Description", go));
			screen.DescriptionOff = Add<SendReportBehaviour>(go);
			screen.Description = Add<Text>(Inactive("DescriptionText", go));
			var animatorController = Add<ConnectionButtonAnimatorController>(go, "_animator", screen.ButtonAnimator, "_descAnimator", screen.DescriptionAnimator,
				"_descriptionText", screen.Description, "_descOnReporter", Add<SendReportBehaviour>(go), "_descOffReporter", screen.DescriptionOff);
			screen.Fill = Add<Slider>(Inactive("Fill", go));
			screen.Percentage = Add<Text>(Inactive("Percentage", go));
			screen.ButtonPress = Add<SendReportBehaviour>(go);
			screen.Button = Add<ConnectionButtonStateUpdater>(go, "_connectionEvent", scene.ConnectionEvent, "_animatorController", animatorController, "_updateManager", screen.Manager,
				"_fetchAndDownload", scene.FetchAndDownload, "_fillSlider", screen.Fill, "_lookingForToysLocKey", "connect_looking", "_connectingLocKey", "connect_looking",
				"_downloadingLocKey", "connect_downloading", "_criticalErrorFetchLocKey", "connect_network", "_criticalErrorDownloadLocKey", "connect_network",
				"_makingCriticalRepairsLocKey", "connect_firmware", "_updatingFirmwareLocKey", "connect_firmware", "_updatingAudioLocKey", "connect_audio",
				"_settingUpForAudioUpdate", "connect_audio_setup", "_updatingAnimationsLocKey", "connect_animations", "_checkingForUpdatesLocKey", "connect_checking",
				"_bluetoothDisabledLocKey", "connect_disconnected", "_disconnectedLocKey", "connect_disconnected", "_networkErrorLocKey", "connect_network", "_toyData", scene.Data,
				"_downloadBehaviour", scene.Downloader, "_fetchManager", scene.FetchManager, "_slowInternetText", Add<Text>(Inactive("SlowInternet", go)),
				"_percentageText", screen.Percentage, "_buttonReporter", screen.ButtonPress);
			SceneManager.RegisterBuilder("Transition", () => Console.WriteLine("  scene: Transition"));
			SceneManager.RegisterBuilder("Drive", () => Console.WriteLine("  scene: Drive"));
			return screen;
		}

		/// <summary>Runs the screen as the phone and the car do: the car advertises while nothing is
		/// linked and reports its last audio block once the voice update has looked for it, and the
		/// description's fade ends; the user taps OK on a popup when asked.</summary>
		public static bool Run(ConnectionScreen screen, Func<bool> until, float seconds, bool tapPopups = true)
		{
			for (var t = 0f; t < seconds; t += 0.1f)
			{
				if (until())
					return true;
				if (screen.Scene.Car.State != Sytavan.ToyState.Handshook && (int)(t * 10) % 5 == 0)
					CoreStub.Push("advertise");
				if (screen.AudioWaiting)
				{
					screen.AudioWaiting = false;
					EngineLoop.Frames(2);
					CoreStub.Push("text", "r:reportlastintactfile(lastfile=" + CoreStub.Get("lastfile") + ";crc=" + CoreStub.Get("audioheadercrc") + ";)");
				}
				if (!screen.DescriptionAnimator.GetBool("on"))
					screen.DescriptionOff.SendReport();
				var popup = UnityEngine.Object.FindObjectOfType<Cars.ModulePresentations.SceneModules.PopupGeneralSceneModuleBehaviour>();
				if (popup != null && tapPopups)
				{
					Console.WriteLine("  popup: " + string.Join(" / ", popup.GetComponentsInChildren<Text>().Select(x => x.text).Where(x => x != "")) + "; the user joins the car's Wi-Fi and taps OK");
					Environment.SetEnvironmentVariable("CARS_WIFI_SSID", screen.Scene.Data.NetworkName);
					popup.ContinueButton.onClick.Invoke();
					popup.GetComponent<SendReportBehaviour>().SendReport();
				}
				EngineLoop.RunFor(0.1f);
			}
			return until();
		}

		public static int ConnectScreen(string[] args)
		{
			var screen = BuildConnectionScreen();
			var controller = screen.Controller;
			controller.LookingForToy.AddListener(() => ConnectionJobs.Print("looking for the car"));
			controller.CheckingForUpdates.AddListener(() => ConnectionJobs.Print("checking for updates"));
			controller.GoingToDriveScene.AddListener(() => ConnectionJobs.Print("going to the drive screen"));
			var updated = false;
			screen.Manager.UpdatesComplete += (s, e) => updated = true;
			Console.WriteLine("first start: the terms are not accepted yet");
			PlayerPrefsAdapter.SetBool("LegalAccepted", false);
			screen.Controller.gameObject.SetActive(true);
			EngineLoop.Frames(3);
			var terms = BaseJobs.Views();
			Console.WriteLine("  shown: " + string.Join(", ", terms));
			Console.WriteLine("the user accepts them and grants the location permission");
			PlayerPrefsAdapter.SetBool("LegalAccepted", true);
			screen.Permission.SendReport();
			Run(screen, () => updated, 240f);
			Environment.SetEnvironmentVariable("CARS_WIFI_SSID", null);
			Console.WriteLine("updates complete: {0}; the car's animation controller is on: {1}; the car: animations {2}, last sound at block {3}",
				updated, screen.AnimationController.activeSelf, CoreStub.Get("animationcrc"), CoreStub.Get("lastfile"));
			Console.WriteLine("the user taps the button again");
			screen.Permission.SendReport();
			EngineLoop.Frames(5);
			var drive = SceneManager.GetActiveScene().name;
			Console.WriteLine("  active scene: " + drive);
			return terms.Contains("Terms(Clone)") && updated && screen.AnimationController.activeSelf && CoreStub.Get("lastfile") == "2" && drive == "Drive" ? 0 : 1;
		}

		public static int ConnectButton(string[] args)
		{
			var screen = BuildConnectionScreen();
			PlayerPrefsAdapter.SetBool("LegalAccepted", true);
			var states = new[] { "press", "yellow", "red", "blue", "start" };
			var last = "";
			Func<string> shown = () => string.Format("{0}, \"{1}\", {2:P0} {3}", string.Join("+", states.Where(screen.ButtonAnimator.GetBool).DefaultIfEmpty("on")),
				screen.Description.text, screen.Fill.value, screen.Percentage.text);
			var seen = new List<string>();
			Action watch = () =>
			{
				var now = shown();
				if (now != last)
					ConnectionJobs.Print(now);
				last = now;
				seen.Add(now);
			};
			Environment.SetEnvironmentVariable("CARS_HOST_MAP", null);
			Environment.SetEnvironmentVariable("CARS_INTERNET", "NotReachable");
			screen.Controller.gameObject.SetActive(true);
			EngineLoop.Frames(2);
			watch();
			Console.WriteLine("offline, the location permission is granted");
			screen.Permission.SendReport();
			var updated = false;
			screen.Manager.UpdatesComplete += (s, e) => updated = true;
			Run(screen, () => { watch(); return seen.Any(x => x.StartsWith("red, \"No network\"")); }, 30f);
			Console.WriteLine("the network is back");
			Environment.SetEnvironmentVariable("CARS_INTERNET", null);
			Environment.SetEnvironmentVariable("CARS_HOST_MAP", ContentJobs.ServiceHost + "=" + Path.Combine(Application.temporaryCachePath, "content-service"));
			Run(screen, () => { watch(); return updated; }, 240f);
			Environment.SetEnvironmentVariable("CARS_WIFI_SSID", null);
			EngineLoop.Frames(2);
			watch();
			Console.WriteLine("the user taps start");
			screen.ButtonPress.SendReport();
			EngineLoop.Frames(2);
			watch();
			var animation = UpdateAnimation();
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
				var trigger = new[] { "Red", "Yellow", "Blue", "Start" }.First(animator.GetBool);
				animator.ResetTrigger(trigger);
				triggers.Add(trigger + " \"" + info.text + "\"");
			}
			Console.WriteLine("the update animation: " + string.Join(", ", triggers));
			return string.Join(",", triggers) == "Yellow \"Checking for updates\",Red \"Checking for updates\",Blue \"Checking for updates\",Start \"Ready to drive\"";
		}
	}
}
