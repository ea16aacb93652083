/*
 * Drives the app's runtime permission askers and its rate-the-app prompt through scripted
 * scenarios on scenes built in code, returning 0 when every recorded outcome matches and 1
 * otherwise. Permissions steers the platform's answers through the CARS_PERMISSION_STATUS and
 * CARS_PERMISSION_ANSWER environment variables, and answers each popup with Popup. RateMe calls
 * Launch ten times, with the launch count and the rating flags carried from call to call in saved
 * prefs. Both jobs clear the shared Log and hook Keep onto UnityEngine.Debug.Logged only while
 * they run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AssemblyCSharp;
using Cars.Loading;
using Cars.Microphone;
using Cars.ModulePresentation.SceneModules;
using Cars.ModulePresentations.SceneModules;
using Cars.SceneManagement;
using Cars.SMActionTasks.SytavanPrefActions;
using Permissions;
using RateMeDialog;
using Signalphire;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ValneRen;
using static Host.SceneBuilder;

namespace Host
{
	/// <summary>The app's own asks of the phone: runtime permissions and the rate-the-app prompt.</summary>
	public static class AppJobs
	{
		public static IEnumerable<Job> All
		{
			get
			{
				yield return new Job("permissions", "runtime permissions: granted, explained then granted, denied, never ask again then the settings page; microphone, storage", Permissions);
				yield return new Job("rateme", "the rate-the-app prompt on the right launches; yes opens the store, no and later", RateMe);
			}
		}

		private static readonly List<string> Log = new List<string>();

		/// <summary>
		/// Keeps only Android calls, permission results and opened URLs, whatever the log type.
		/// Everything else is dropped, so RateMe can require exactly one entry: the store page
		/// being opened.
		/// </summary>
		private static void Keep(string text, LogType type)
		{
			if (text.StartsWith("Android:") || text.Contains("| GRANTED") || text.Contains("| DENIED") || text.StartsWith("Application.OpenURL"))
				Log.Add(text);
		}

		/// <summary>What the phone shows: the popup's texts, answered by a tap on OK or on close.</summary>
		public static string Popup(bool close)
		{
			// Two frames let a popup that was just requested come up before it is looked for. When
			// none is found the result is "no popup", which no expected step matches.
			EngineLoop.Frames(2);
			var popup = UnityEngine.Object.FindObjectOfType<PopupGeneralSceneModuleBehaviour>();
			if (popup == null)
				return "no popup";
			// Joins the non-empty texts in hierarchy order, for example "Location / Finding your
			// car needs location / OK" for the location explanation.
			var shown = string.Join(" / ", popup.GetComponentsInChildren<Text>().Select(t => t.text).Where(t => t != ""));
			(close ? popup.CloseButton : popup.ContinueButton).onClick.Invoke();
			popup.GetComponent<SendReportBehaviour>().SendReport();
			EngineLoop.Frames(2);
			return shown;
		}

		/// <summary>
		/// The final expression checks the steps list by position. Each location asker gets its own
		/// grant event from onGranted, but all of those events bump the one granted counter. It
		/// therefore reads 1, 2, 3 and then 4 as the scenarios succeed in turn.
		/// </summary>
		public static int Permissions(string[] args)
		{
			SdkJobs.StartScene();
			AndroidBuddy.Instance.Reset();
			// Gives the popup's keys the English texts that the final comparison spells out.
			DataJobs.LoadSheet(SdkServiceJobs.WriteFile("PermissionSheet.txt", "Key,Type,Desc,English [en]\nperm_location,Text,,Location\n" +
				"perm_location_why,Text,,Finding your car needs location\ngen_ok,Text,,OK\nconnect_open_settings,Text,,Open settings\n"));
			Log.Clear();
			UnityEngine.Debug.Logged += Keep;
			try
			{
				GraphJobs.StartSceneManager();
				GraphJobs.RegisterPopupScene();
				// Fields are given as name/value pairs on inactive objects, so everything is wired
				// before the object is switched on.
				var go = Inactive("Permissions");
				var resume = Add<OnAppResumeBehaviour>(go);
				var popups = Add<PopupGeneralSceneModuleFactoryBehaviour>(go, "_sceneName", "PopupGeneral");
				var settings = Add<OpenAppSettingsBehaviour>(go);
				var granted = 0;
				Func<UnityEvent> onGranted = () => { var e = new UnityEvent(); e.AddListener(() => granted++); return e; };
				var openSettings = new UnityEvent();
				openSettings.AddListener(settings.OpenAppSettings);
				go.SetActive(true);
				// Builds a new asker for each scenario, activates it and runs one frame, so no
				// request state carries over. The resume monitor and the popup factory are shared.
				Func<LocationPermission> location = () =>
				{
					var asker = Add<LocationPermission>(Inactive("LocationPermission"), "_backgroundedMonitor", resume, "_genPopupModuleFactory", popups,
						"_headerLocKey", "perm_location", "_messageLocKey", "perm_location_why", "OnPermissionGrantedEvent", onGranted(), "OpenSettingsEvent", openSettings);
					asker.gameObject.SetActive(true);
					EngineLoop.Frame();
					return asker;
				};
				var steps = new List<string>();
				Action<string> step = text => { steps.Add(text); ConnectionJobs.Print(text); };
				Console.WriteLine("already granted");
				// Already granted: no popup appears, and granted goes from 0 to 1.
				Environment.SetEnvironmentVariable("CARS_PERMISSION_STATUS", "granted");
				location().RequestPermission();
				step("granted " + granted);
				Environment.SetEnvironmentVariable("CARS_PERMISSION_STATUS", null);
				AndroidBuddy.Instance.Reset();
				Console.WriteLine("not yet asked: explained, then the user allows it");
				location().RequestPermission();
				step(Popup(false) + "; granted " + granted);
				AndroidBuddy.Instance.Reset();
				Console.WriteLine("the user denies it, is told why again, then allows it");
				// With "deny", OK on the first popup leads to a refusal and a second explanation.
				// The answer is cleared before that popup is tapped, so the request then succeeds.
				// The step must equal the previous one with 2 replaced by 3.
				Environment.SetEnvironmentVariable("CARS_PERMISSION_ANSWER", "deny");
				location().RequestPermission();
				Popup(false);
				Environment.SetEnvironmentVariable("CARS_PERMISSION_ANSWER", null);
				step(Popup(false) + "; granted " + granted);
				AndroidBuddy.Instance.Reset();
				Console.WriteLine("the user denies it for good, is sent to the settings page, allows it there and comes back");
				// With "never", the second popup should offer Open settings. Tapping it fires
				// openSettings, which should put an Android settings call into Log.
				Environment.SetEnvironmentVariable("CARS_PERMISSION_ANSWER", "never");
				location().RequestPermission();
				Popup(false);
				step(Popup(false) + "; " + string.Join(", ", Log.Where(l => l.StartsWith("Android:"))));
				Environment.SetEnvironmentVariable("CARS_PERMISSION_ANSWER", null);
				// Granting while the app is paused and then resuming lets the resume monitor make
				// the asker check again, which should take granted to 4.
				Environment.SetEnvironmentVariable("CARS_PERMISSION_STATUS", "granted");
				EngineLoop.Pause(true);
				EngineLoop.Pause(false);
				EngineLoop.Frames(2);
				step("back in the app: granted " + granted);
				Console.WriteLine("the microphone, asked for by the film listener; storage, asked for at start");
				var microphone = Add<MicrophoneConfigurableContainerBehaviour>(Inactive("Microphone"));
				microphone.gameObject.SetActive(true);
				var ready = Add<SendReportBehaviour>(Inactive("MicrophoneReady"));
				var initialize = new UnityEvent();
				initialize.AddListener(microphone.InitializeMicrophone);
				var mic = Inactive("MicrophonePermission");
				Add<MicrophonePermission>(mic, "_backgroundedMonitor", resume, "_genPopupModuleFactory", popups, "_microphoneContainer", microphone, "_monitor", ready,
					"OnPermissionGrantedEvent", initialize, "OpenSettingsEvent", new UnityEvent());
				var reported = false;
				ready.Reported += (s, e) => reported = true;
				var storage = Inactive("StoragePermission");
				// storage == null uses Unity's overloaded equality, which is true once the object
				// has been destroyed. The final check expects the storage asker's object to be
				// gone after it asked.
				Add<WriteExternalStoragePermission>(storage, "_backgroundedMonitor", resume, "_genPopupModuleFactory", popups, "OnPermissionGrantedEvent", onGranted(),
					"OpenSettingsEvent", new UnityEvent());
				// The final check expects the bridge to report this Authorized default.
				var bridge = Add<NativePermissionsBridgeBehaviour>(Inactive("PermissionBridge"), "_editorAndAndroidDefaultMicrophonePermission", AuthorizationStatus.Authorized);
				mic.SetActive(true);
				storage.SetActive(true);
				bridge.gameObject.SetActive(true);
				EngineLoop.Frames(2);
				MicrophoneConfigurableBehaviour.Instance.StartListening();
				EngineLoop.Frames(2);
				step(string.Format("microphone listening {0}, ready reported {1}; storage asked and gone {2}; the microphone bridge says {3}", MicrophoneConfigurableBehaviour.Instance.IsListening,
					reported, storage == null, bridge.GetCurrentMicrophonePermissionsStatus()));
				return steps[0] == "granted 1" && steps[1] == "Location / Finding your car needs location / OK; granted 2" && steps[2] == steps[1].Replace("2", "3") &&
					steps[3].Contains("Open settings") && steps[3].Contains("android.settings.APPLICATION_DETAILS_SETTINGS") && steps[4] == "back in the app: granted 4" &&
					steps[5] == "microphone listening True, ready reported True; storage asked and gone True; the microphone bridge says Authorized" ? 0 : 1;
			}
			finally
			{
				// Runs even if a step throws, so later jobs inherit neither the hook nor the
				// forced platform answers.
				UnityEngine.Debug.Logged -= Keep;
				Environment.SetEnvironmentVariable("CARS_PERMISSION_STATUS", null);
				Environment.SetEnvironmentVariable("CARS_PERMISSION_ANSWER", null);
			}
		}

		private static SytavanPrefEnumSelector Pref(AppStats key)
		{
			var selector = new SytavanPrefEnumSelector();
			Set(selector, "_category", SytavanPrefKeyCategory.AppStats);
			Set(selector, "_key", key.ToString());
			return selector;
		}

		/// <summary>One start of the app: the start flow counts the launch, and the start screen may
		/// show the prompt, which the user answers.</summary>
		private static string Launch(string answer)
		{
			SdkJobs.StartScene();
			// The launch is counted before the start screen is built, so the shower sees this
			// launch's number when it decides.
			GraphJobs.NewGraph().Run(NewTask<IncrementSytavanPrefActionTask>("category", SytavanPrefKeyCategory.AppStats, "enumKeyName", "LaunchCount"));
			var go = Inactive("StartScreen");
			var details = Add<PersistentRateMeDialogDetailsProviderBehaviour>(go, "_declinedPrefKey", Pref(AppStats.HasDeclinedRating), "_appRatedPrefKey", Pref(AppStats.HasRated));
			var store = Add<StoreLauncherProviderBehaviour>(go, "_googleStoreUrl", "market://details?id=" + Application.identifier);
			var dialog = Inactive("RateMeDialog", go);
			dialog.SetActive(false);
			var window = Add<RateMeDialogShowableBehaviour>(dialog);
			var buttons = Add<RateMeDialogButtonBehaviour>(dialog, "_detailsProvider", details, "_storeLauncherProvider", store);
			// Launches 1 and 2 fall below this minimum of three and are never asked.
			var shower = Add<RateMeDialogShowerBehaviour>(go, "_launchCountProvider", Add<LaunchCountProviderBehaviour>(go, "_playerPrefsKey", Pref(AppStats.LaunchCount)),
				"_detailsProvider", details, "_minimumLaunchesBeforePrompt", 3, "_rateMeDialogWindow", window);
			Add<TryShowingRateMeDialogOnStartBehaviour>(go, "_dialogShower", shower);
			go.SetActive(true);
			EngineLoop.Frame();
			var shown = dialog.activeSelf;
			// Any answer other than yes or no, including an empty one, taps remind, and only when
			// the dialog was shown.
			if (shown && answer == "yes")
				buttons.YesButton();
			else if (shown && answer == "no")
				buttons.NoButton();
			else if (shown)
				buttons.RemindButton();
			var line = string.Format("launch {0}: {1}", PlayerPrefsAdapter.GetInt(AppStats.LaunchCount), shown ? "asked, the user says " + answer : "not asked");
			ConnectionJobs.Print(line);
			return line;
		}

		/// <summary>
		/// Expected for the first eight launches: launch 3 is asked and answered later, launch 5 is
		/// asked and answered yes, and no other launch is asked. Next the count is set to 2 with
		/// HasRated cleared, so the ninth launch counts 3 and is asked and answered no. Then the
		/// count is set to 4, so the tenth launch counts 5 and is not asked, because the user
		/// declined. The asked lines are therefore 3, 5 and 9.
		/// </summary>
		public static int RateMe(string[] args)
		{
			foreach (var key in new[] { AppStats.LaunchCount, AppStats.HasDeclinedRating, AppStats.HasRated })
				PlayerPrefsAdapter.SetInt(key, 0);
			Log.Clear();
			UnityEngine.Debug.Logged += Keep;
			var lines = new List<string>();
			try
			{
				Console.WriteLine("eight starts of the app");
				foreach (var answer in new[] { "", "", "later", "", "yes", "", "", "" })
					lines.Add(Launch(answer));
				ConnectionJobs.Print(string.Join(", ", Log));
				Console.WriteLine("a user who had not rated says no, and is not asked again");
				PlayerPrefsAdapter.SetInt(AppStats.LaunchCount, 2);
				PlayerPrefsAdapter.SetBool(AppStats.HasRated, false);
				lines.Add(Launch("no"));
				PlayerPrefsAdapter.SetInt(AppStats.LaunchCount, 4);
				lines.Add(Launch("no"));
			}
			finally
			{
				UnityEngine.Debug.Logged -= Keep;
			}
			// Turns each asked line into its 1-based launch number and drops the rest.
			var asked = lines.Select((l, i) => l.Contains("asked,") ? i + 1 : 0).Where(i => i > 0).ToList();
			// Requires one kept log entry, the platform's store page opened by yes, and the
			// declined flag set by the final no.
			return string.Join(",", asked) == "3,5,9" && Log.Count == 1 && Log[0].Contains(Application.platform == RuntimePlatform.IPhonePlayer ? "itunes.apple.com/app" : "market://details") && PlayerPrefsAdapter.GetBool(AppStats.HasDeclinedRating) ? 0 : 1;
		}
	}
}
