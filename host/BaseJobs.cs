/*
 * Jobs that each build a small scene in code from inactive GameObjects, wire its components,
 * switch it on, step frames through EngineLoop and print what happens. Most return 0 when the
 * outcome is as expected. Every job but Stopwatch starts with EngineLoop.Reset, and Stopwatch
 * calls it once its argument is checked. Presentation and Views serve Modules and Conditions;
 * PressBack serves Modules and BackButton; Pref builds the pref selectors. AudioFolder and Prefs
 * only print and return 0, and Stopwatch does too unless its argument is bad.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AssemblyCSharp;
using Behaviours;
using Cars.AnimatorUtilities;
using Cars.CustomYieldInstructions;
using Cars.GameEvent;
using Cars.ModulePresentations;
using Cars.Utils;
using ConditionsV2;
using ModulePresentationV2;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ValneRen;
using static Host.SceneBuilder;

namespace Host
{
	/// <summary>The app's shared base: modules and conditions, reports and their reactions, game
	/// events, the back button, the stopwatch, saved settings.</summary>
	public static class BaseJobs
	{
		public static IEnumerable<Job> All
		{
			get
			{
				yield return new Job("modules", "show a module when its start condition is met and end it", Modules);
				yield return new Job("conditions", "presentations chained by conditions, ended by the app going to the background", Conditions);
				yield return new Job("reported", "a button report and what reacts to it: animator, colours, animator states", Reported);
				yield return new Job("gamesound", "sounds for game events, one at a time", GameSound);
				yield return new Job("backbutton", "the back button runs the newest listener, then the default one", BackButton);
				yield return new Job("stopwatch", "[seconds]  the race stopwatch", Stopwatch);
				yield return new Job("audiofolder", "the app-audio folder for the phone's language", AudioFolder);
				yield return new Job("slider", "an object shown while a slider sits on a value", Slider);
				yield return new Job("wait", "a coroutine wait that another part of the app stops", Wait);
				yield return new Job("prefs", "[set]  a saved setting written by one component, read after a restart", Prefs);
			}
		}

		/// <summary>
		/// Builds a selector for any pref category and key name, such as (DataPath, "AppAudio") as
		/// AudioFolder uses it.
		/// </summary>
		public static SytavanPrefEnumSelector Pref(SytavanPrefKeyCategory category, string key)
		{
			var selector = new SytavanPrefEnumSelector();
			Set(selector, "_category", category);
			Set(selector, "_key", key);
			return selector;
		}

		/// <summary>
		/// Lets one or a few items be passed inline where a field takes an array, as in Of(start).
		/// </summary>
		private static T[] Of<T>(params T[] items)
		{
			return items;
		}

		/// <summary>A presentation whose start and end conditions are pressed by hand, showing a popup prefab.</summary>
		public static ModulePresentationBehaviour Presentation(GameObject root, string popup, AbstractPassiveConditionBehaviour[] preconditions,
			AbstractActiveConditionBehaviour start, AbstractActiveConditionBehaviour end)
		{
			// The popup prefab gets a ModuleBehaviour so the factory has a view to create. The
			// factory and the presentation share root. The handlers print the views on start and
			// the resolution code, as a ConditionResolution, on end.
			var prefab = EngineLoop.Prefab(popup);
			Add<ModuleBehaviour>(prefab);
			var factory = Add<ModuleFactoryBehaviour>(root, "_viewPrefab", prefab.GetComponent<ModuleBehaviour>());
			var presentation = Add<ModulePresentationBehaviour>(root, "_moduleFactoryBehaviour", factory, "_preconditions", preconditions,
				"_startConditions", Of(start), "_endConditions", Of(end));
			presentation.Started += (s, e) => Console.WriteLine("  {0} shown: {1}", popup, string.Join(", ", Views()));
			presentation.Ended += (s, e) => Console.WriteLine("  {0} ended with {1}", popup, (ConditionResolution)e.ResolutionCode);
			return presentation;
		}

		/// <summary>The module views in the scene.</summary>
		public static string[] Views()
		{
			// FindObjectsOfType finds only active objects, so dismissed views drop out of the
			// list.
			return UnityEngine.Object.FindObjectsOfType<ModuleBehaviour>().Select(v => v.name).ToArray();
		}

		/// <summary>
		/// Runs five cases in order. First, a presentation with a manual start and a Clicked end.
		/// Second, a report that shows the same factory's view outside the conditions. Third, that
		/// view dismissing itself. Fourth, a tip closed by the back button. Fifth, a help scene
		/// loaded and closed by its buttons. Returns 0 only when everything ends closed, the tip
		/// was shown before the back press and the help code is Clicked.
		/// </summary>
		public static int Modules(string[] args)
		{
			EngineLoop.Reset();
			var root = Inactive("Presenter");
			// This precondition holds only on Android. The final check needs this presentation
			// only to be not showing at the end.
			var android = Add<ApplicationPlatformConditionBehaviour>(root, "_expectedPlatform", RuntimePlatform.Android);
			var start = Add<StartManuallyConditionBehaviour>(root);
			var end = Add<StartManuallyConditionBehaviour>(root, "_resolution", ConditionResolution.Clicked);
			var presentation = Presentation(root, "InfoPopup", Of<AbstractPassiveConditionBehaviour>(android), start, end);
			var help = Add<SendReportBehaviour>(root);
			// Reuses root's factory, so the report shows a view without the presentation's
			// conditions.
			Add<ShowModuleFactoryOnReported>(root, "_monitor", help, "_moduleFactory", root.GetComponent<ModuleFactoryBehaviour>());
			root.SetActive(true);
			EngineLoop.Frame();
			Console.WriteLine("start condition met");
			start.StartCondition();
			Console.WriteLine("end condition met");
			end.StartCondition();
			EngineLoop.Frame();
			Console.WriteLine("views left: " + Views().Length);
			Console.WriteLine("help reported");
			help.SendReport();
			Console.WriteLine("views: " + string.Join(", ", Views()));
			Console.WriteLine("the view dismisses itself with ClickedOption2");
			UnityEngine.Object.FindObjectOfType<ModuleBehaviour>().Dismiss((int)ConditionResolution.ClickedOption2);
			EngineLoop.Frame();
			Console.WriteLine("views left: " + Views().Length);
			var left = Views().Length;
			Console.WriteLine("a tip: shown when its button reports, closed with the back button");
			var tipButton = Add<SendReportBehaviour>(Inactive("TipButton"));
			var tipRoot = Inactive("TipPresenter");
			// The tip is started by the tip button's report and ended by the Android back button
			// with BackClicked.
			var tip = Presentation(tipRoot, "TipPopup", new AbstractPassiveConditionBehaviour[0], Add<MonitorReportedConditionBehaviour>(tipRoot, "_monitor", tipButton),
				Add<OnAndroidBackButtonPressedConditionBehaviour>(tipRoot, "_resolution", ConditionResolution.BackClicked));
			tipButton.gameObject.SetActive(true);
			tipRoot.SetActive(true);
			EngineLoop.Frame();
			tipButton.SendReport();
			// Read before the back press; the check wants the tip shown here and gone afterwards.
			var tipShown = tip.IsShowing;
			PressBack();
			Console.WriteLine("the help scene: its button loads it, its Close button dismisses it");
			GraphJobs.StartSceneManager();
			// Runs when "HelpScene" loads. It builds a SceneModuleBehaviour whose Close button
			// dismisses it with Clicked, the code helpCode must end up holding.
			SceneManager.RegisterBuilder("HelpScene", () =>
			{
				var helpRoot = Inactive("Help");
				var module = Add<Cars.ModulePresentations.SceneModules.SceneModuleBehaviour>(helpRoot);
				Add<Button>(Inactive("Close", helpRoot)).onClick.AddListener(() => module.Dismiss((int)ConditionResolution.Clicked));
				helpRoot.SetActive(true);
			});
			var helpFactory = Add<Cars.ModulePresentations.SceneModules.SceneModuleFactoryBehaviour>(Inactive("HelpFactory"), "_sceneName", "HelpScene");
			// Stays -1 until a dismissal is reported.
			var helpCode = -1;
			helpFactory.SceneModuleDismissed += (s, e) => Console.WriteLine("  help dismissed with {0}", (ConditionResolution)(helpCode = e.Int));
			helpFactory.SceneModuleUnloaded += (s, e) => Console.WriteLine("  help scene unloaded");
			var helpButton = Add<Button>(helpFactory.gameObject);
			helpButton.onClick.AddListener(helpFactory.Load);
			helpFactory.gameObject.SetActive(true);
			helpButton.onClick.Invoke();
			// Three frames for the load, since GameObject.Find below sees Close only once it
			// exists and is active.
			EngineLoop.Frames(3);
			Console.WriteLine("  scenes: " + GraphJobs.SceneNames());
			GameObject.Find("Close").GetComponent<Button>().onClick.Invoke();
			EngineLoop.Frames(3);
			return presentation.IsShowing || left > 0 || !tipShown || tip.IsShowing || helpCode != (int)ConditionResolution.Clicked ? 1 : 0;
		}

		/// <summary>
		/// The first presentation needs a non-iPhone platform, is started by
		/// StartManualConditionOnStartBehaviour and ends when the app is backgrounded. The second
		/// starts once the first has ended with resolution None, needs the first not showing and
		/// ends with BackClicked on resume. Pausing should end the first and start the second, and
		/// resuming should end the second. Returns 0 when neither is showing.
		/// </summary>
		public static int Conditions(string[] args)
		{
			EngineLoop.Reset();
			var app = Add<AppBackgroundingMonitorContainer>(Inactive("App"));
			var first = Inactive("First");
			var notIPhone = Add<ApplicationPlatformConditionBehaviour>(first, "_expectedPlatform", RuntimePlatform.IPhonePlayer, "_reverse", true);
			var start = Add<StartManuallyConditionBehaviour>(first);
			Add<StartManualConditionOnStartBehaviour>(first, "_startManuallyCondition", start);
			var backgrounded = Add<OnAppBackgroundedConditionBehaviour>(first, "_lifecycleMonitor", app);
			var a = Presentation(first, "WelcomePopup", Of<AbstractPassiveConditionBehaviour>(notIPhone), start, backgrounded);
			var second = Inactive("Second");
			var firstEnded = Add<ModuleEndedConditionBehaviour>(second, "_modulePresentation", a, "_expectedResolution", ConditionResolution.None);
			var firstNotShowing = Add<ModulePresentationShowingConditionBehaviour>(second, "_presentation", a, "_reverse", true);
			var resumed = Add<OnAppResumedConditionBehaviour>(second, "_lifecycleMonitor", app, "_resolution", ConditionResolution.BackClicked);
			var b = Presentation(second, "WelcomeBackPopup", Of<AbstractPassiveConditionBehaviour>(firstNotShowing), firstEnded, resumed);
			app.gameObject.SetActive(true);
			first.SetActive(true);
			second.SetActive(true);
			EngineLoop.Frame();
			Console.WriteLine("the app goes to the background");
			EngineLoop.Pause(true);
			EngineLoop.Frame();
			Console.WriteLine("the app comes back");
			EngineLoop.Pause(false);
			EngineLoop.Frame();
			return a.IsShowing || b.IsShowing ? 1 : 0;
		}

		/// <summary>
		/// One help report fans out to five reactions on the car. After two reports, lights has
		/// been toggled twice and is false again, open is true, and the button image must be blue,
		/// the last of the three colours. The game event chain on entering Open is only printed.
		/// </summary>
		public static int Reported(string[] args)
		{
			EngineLoop.Reset();
			var car = Inactive("Car");
			var animator = Add<Animator>(car);
			// Entering Open reports through the state-changed reporter to opened and then on to
			// the game event, as animator.Play at the end does.
			animator.AddBehaviour<ReportStateEnterAndExitStateMachineBehaviour>("Open");
			var renderer = Add<Renderer>(car, "sharedMaterial", new Material());
			var ui = Inactive("HelpButton");
			var image = Add<Image>(ui);
			var help = Add<SendReportBehaviour>(ui);
			Add<SetAnimatorBoolOnStartBehaviour>(car, "_animator", animator, "_booleanName", "idle", "_set", true);
			Add<SetAnimatorBoolOnReported>(car, "_monitor", help, "_animator", animator, "_booleanName", "open", "_set", true);
			Add<ToggleAnimatorBoolOnReported>(car, "_monitor", help, "_animator", animator, "_booleanName", "lights");
			Add<SetAnimatorTriggerAndBoolOnReported>(car, "_monitors", Of<AbstractMonitorBehaviour>(help), "_animator", animator, "_triggerName", "wave", "_boolName", "happy", "_value", true);
			Add<TriggerAnimatorTriggerOnReported>(car, "_monitor", help, "_animator", animator, "_triggerName", "honk");
			Add<ChangeMaterialColorOnReported>(car, "_monitor", help, "_buttonImage", image, "_renderer", renderer, "_colors", Of(Color.red, Color.green, Color.blue));
			var states = Add<AnimatorStateChangedReporterBehaviour>(car, "_animator", animator);
			var opened = Add<ReportOnAnimatorStateEnteredBehaviour>(car, "_animatorStateChangedReporter", states, "_stateName", "Open");
			var gameEvent = Add<TriggerGameEventOnReported>(car, "_monitors", Of<AbstractMonitorBehaviour>(opened));
			gameEvent.EventTriggered += (s, e) => Console.WriteLine("  game event: the car opened");
			ui.SetActive(true);
			car.SetActive(true);
			EngineLoop.Frame();
			Console.WriteLine("help reported twice");
			help.SendReport();
			help.SendReport();
			Console.WriteLine("  animator: " + string.Join(", ", animator.Parameters.OrderBy(p => p)));
			Console.WriteLine("  colour: material {0}, button {1}", renderer.sharedMaterial.color, image.color);
			Console.WriteLine("the animator enters Open");
			animator.Play("Open");
			return image.color == Color.blue && animator.GetBool("open") && !animator.GetBool("lights") ? 0 : 1;
		}

		/// <summary>
		/// Two reports in one frame must give one sound, and one more report after it finishes must
		/// give a second, so finished must be 2.
		/// </summary>
		public static int GameSound(string[] args)
		{
			EngineLoop.Reset();
			var root = Inactive("Race");
			var honk = Add<SendReportBehaviour>(root);
			var trigger = Add<TriggerGameEventOnReported>(root, "_monitors", Of<AbstractMonitorBehaviour>(honk));
			var horn = Add<AkAmbient>(Inactive("Horn", root), "eventID", 1001);
			var sound = Add<GameEventAudioBehaviour>(root, "_event", trigger, "_sounds", Of(horn));
			Add<GameEventAudioManagerBehaviour>(root, "_gameEvents", Of<AbstractGameEventBehaviour>(sound));
			var finished = 0;
			sound.AudioClipFinished += (s, e) => Console.WriteLine("  sound finished ({0})", ++finished);
			root.SetActive(true);
			EngineLoop.Frame();
			Console.WriteLine("two game events in one frame: one sound");
			honk.SendReport();
			honk.SendReport();
			// Runs a little longer than a sound event lasts, so its finish is reported.
			EngineLoop.RunFor(AkSoundEngine.EventSeconds + 0.1f);
			Console.WriteLine("a game event after it finished");
			honk.SendReport();
			EngineLoop.RunFor(AkSoundEngine.EventSeconds + 0.1f);
			return finished == 2 ? 0 : 1;
		}

		/// <summary>
		/// The first press should run the added listener and the second the default one. The exit
		/// code is the number of engine errors, so 0 means none.
		/// </summary>
		public static int BackButton(string[] args)
		{
			EngineLoop.Reset();
			var back = LazySingletonBehaviour<BackButtonPressedBehaviour>.Instance;
			back.SetDefaultActionListener(() => Console.WriteLine("  default: leave the screen"));
			back.AddActionListener(() => Console.WriteLine("  listener: close the popup"));
			PressBack();
			PressBack();
			return EngineLoop.Errors.Count;
		}

		/// <summary>Taps a tutorial's Next once for each page after the first and prints each page
		/// it shows.</summary>
		public static List<string> PageThrough(SendReportBehaviour next, int pages, Func<string> shown)
		{
			var seen = new List<string>();
			for (var i = 1; i < pages; i++)
			{
				next.SendReport();
				seen.Add(shown());
				Console.WriteLine(seen.Last());
			}
			return seen;
		}

		/// <summary>
		/// The key is held for one frame and released for one, so each call counts as one separate
		/// press.
		/// </summary>
		public static void PressBack()
		{
			Console.WriteLine("back pressed");
			Input.PressKey(KeyCode.Escape);
			EngineLoop.Frame();
			Input.ReleaseKey(KeyCode.Escape);
			EngineLoop.Frame();
		}

		public static int Stopwatch(string[] args)
		{
			// Defaults to 75.5 seconds. An argument that does not parse as a finite float in the
			// current culture prints the usage line and returns 2.
			var seconds = 75.5f;
			if (args.Length > 0 && (!float.TryParse(args[0], out seconds) || !float.IsFinite(seconds)))
			{
				Console.Error.WriteLine("usage: stopwatch [seconds]");
				return 2;
			}
			EngineLoop.Reset();
			var go = Inactive("Stopwatch");
			var timer = Add<DisplayTimer>(go, "_displayText", Add<Text>(go));
			go.SetActive(true);
			EngineLoop.Frame();
			timer.StartTimer();
			EngineLoop.RunFor(seconds);
			timer.StopTimer();
			Console.WriteLine("after running: " + timer.GetText());
			// Adding time while the timer is stopped should still raise the total, for example to
			// about 85.50 with the default.
			timer.AddTime(10f);
			EngineLoop.Frame();
			Console.WriteLine("ten seconds added while stopped: " + timer.GetText() + " (total " + timer.TotalTime.ToString("F2") + ")");
			timer.ClearTimer();
			Console.WriteLine("cleared: " + timer.GetText());
			return 0;
		}

		public static int AudioFolder(string[] args)
		{
			EngineLoop.Reset();
			var go = Inactive("AppAudio");
			// Activation should store the audio folder for the system language under the AppAudio
			// data path, which is then printed.
			Add<SetAppAudioDirectory>(go, "_audioPathKey", Pref(SytavanPrefKeyCategory.DataPath, "AppAudio"));
			go.SetActive(true);
			Console.WriteLine("{0} on {1}: {2}", Application.systemLanguage, Application.platform, PlayerPrefsAdapter.GetString(ValneRen.DataPath.AppAudio));
			return 0;
		}

		public static int Slider(string[] args)
		{
			EngineLoop.Reset();
			var go = Inactive("Settings");
			var slider = Add<UnityEngine.UI.Slider>(go);
			// With wholeNumbers and a maximum of 2, 1 stays 1; 5 is clamped to 2 and shows the
			// hint; 0.2 rounds to 0 and hides it again. Returns 1 if the hint is left shown.
			slider.maxValue = 2f;
			slider.wholeNumbers = true;
			var hint = Inactive("MaxSpeedHint", go);
			Add<SetGameObjectActiveFromSliderBehaviour>(go, "_slider", slider, "_gameObject", hint, "_activeValue", 2f);
			go.SetActive(true);
			foreach (var value in new[] { 1f, 5f, 0.2f })
			{
				slider.value = value;
				Console.WriteLine("slider set to {0}: value {1}, hint shown {2}", value, slider.value, hint.activeSelf);
			}
			return hint.activeSelf ? 1 : 0;
		}

		/// <summary>
		/// OnKeepWaiting runs on each poll, and the third poll stops the wait, so the coroutine
		/// resumes and sets done. The owner only hosts the coroutine. RunUntil gives up after one
		/// second, which leaves done false and returns 1.
		/// </summary>
		public static int Wait(string[] args)
		{
			EngineLoop.Reset();
			var owner = new GameObject("Updater").AddComponent<SendReportBehaviour>();
			var wait = new InterruptableYieldInstruction();
			var polls = 0;
			wait.OnKeepWaiting += w =>
			{
				if (++polls == 3)
					w.Stop(true);
			};
			var done = false;
			owner.StartCoroutine(WaitFor(wait, () => done = true));
			EngineLoop.RunUntil(() => done, 1f);
			Console.WriteLine("the wait ended after {0} polls, at frame {1}", polls, Time.frameCount);
			return done ? 0 : 1;
		}

		/// <summary>
		/// Yielding the enumerator makes the coroutine run it to its end before then is called.
		/// </summary>
		private static IEnumerator WaitFor(IEnumerator wait, Action then)
		{
			yield return wait;
			then();
		}

		/// <summary>
		/// Without "set" the job only reads the flag. Running it with set and then again without
		/// shows whether the value written by SetBoolSytavanPrefOnReported survived the restart.
		/// </summary>
		public static int Prefs(string[] args)
		{
			EngineLoop.Reset();
			Console.WriteLine("saved in " + Application.persistentDataPath);
			Console.WriteLine("drive tutorial seen: " + PlayerPrefsAdapter.GetBool(ValneRen.Tutorial.Drive));
			if (args.Length > 0 && args[0] == "set")
			{
				var go = Inactive("TutorialDone");
				var done = Add<SendReportBehaviour>(go);
				Add<SetBoolSytavanPrefOnReported>(go, "_monitor", done, "_sytavanPrefKey", PlayerPrefsAdapter.KeyName(ValneRen.Tutorial.Drive), "_valueToSet", true);
				go.SetActive(true);
				done.SendReport();
				Console.WriteLine("drive tutorial seen: " + PlayerPrefsAdapter.GetBool(ValneRen.Tutorial.Drive));
			}
			return 0;
		}
	}
}
