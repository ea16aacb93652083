/*
 * Runs the app's graph action and condition tasks one at a time on a Graph whose agent is a scene
 * component, printing each result through Report. NewTask builds a task from field name and value
 * pairs; Run returns a status and Check returns a bool. Objects get their fields before they are
 * activated, and EngineLoop then drives frames and time before results are read. Popups and
 * ToyStatus load scene-based overlays through factories and close them with the module's off
 * reporter, and Tutorial walks a tutorial and two drive lessons. StartSceneManager and
 * RegisterPopupScene also serve FilmJobs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using AssemblyCSharp;
using Cars.Connection;
using Cars.ModulePresentations.SceneModules;
using Cars.SceneManagement;
using Cars.SMActionTasks;
using Cars.SMActionTasks.AnimatorActions;
using Cars.SMActionTasks.ModulePresentation;
using Cars.SMActionTasks.SceneActions;
using Cars.SMActionTasks.Settings;
using Cars.SMActionTasks.SytavanPrefActions;
using Cars.SMActionTasks.ToyAdapterActions;
using Cars.SMConditions;
using Cars.SMConditions.Events;
using Cars.SMConditions.ModulePresentation;
using Cars.SMConditions.Networking;
using Cars.ToyData;
using Cars.TutorialSystem;
using Cars.UI;
using Cars.UI.DriveScene;
using ModulePresentationV2;
using NodeCanvas.Framework;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ValneRen;
using static Host.SceneBuilder;

namespace Host
{
	/// <summary>The app's flow as graph tasks, overlay popups and tutorials (Cars.SMActionTasks,
	/// Cars.SMConditions, Cars.ModulePresentations, Cars.SceneManagement, Cars.TutorialSystem).</summary>
	public static class GraphJobs
	{
		/// <summary>
		/// Nine jobs in this order, each with a name, a description and its method.
		/// </summary>
		public static IEnumerable<Job> All
		{
			get
			{
				yield return new Job("animtasks", "graph tasks on animators and the update animation", AnimTasks);
				yield return new Job("scenetasks", "graph tasks that load, unload, activate and change scenes", SceneTasks);
				yield return new Job("moduletasks", "graph tasks that show a module and wait for its end or a report", ModuleTasks);
				yield return new Job("uitasks", "graph tasks on buttons, texts, the language list and saved settings", UiTasks);
				yield return new Job("cartasks", "graph tasks on the car: sleep, animation, sound, messages, Bluetooth", CarTasks);
				yield return new Job("flowtasks", "graph tasks that end, wait, roll dice and check the network", FlowTasks);
				yield return new Job("eventtask", "a graph condition on any C# event, keeping one of its values", EventTask);
				yield return new Job("popups", "overlay popups: a general message and the car's status", Popups);
				yield return new Job("tutorial", "a tutorial's pages, remembered once done", Tutorial);
			}
		}

		/// <summary>The graph the host plays, running on an object of the scene.</summary>
		public static Graph NewGraph(Component agent = null)
		{
			// Graph is a ScriptableObject, so it is made with CreateInstance rather than new. The
			// agent is the component the tasks run on and may be left null.
			var graph = ScriptableObject.CreateInstance<Graph>();
			graph.agent = agent;
			return graph;
		}

		private static void Report(string what, object result)
		{
			// Report("load Garage", Success) prints "  load Garage: Success".
			Console.WriteLine("  {0}: {1}", what, result);
		}

		/// <summary>
		/// Runs four animator tasks on one animator: bools by list, a trigger, a single bool, and
		/// the update screen sent to its Yellow state. Passes when "on" is true from the first task
		/// and a Yellow bool is true after the last.
		/// </summary>
		public static int AnimTasks(string[] args)
		{
			EngineLoop.Reset();
			var go = Inactive("UpdateScreen");
			var animator = Add<Animator>(go);
			var controller = Add<UpdateAnimationController>(go, "_animator", animator, "_infoText", Add<Text>(go));
			go.SetActive(true);
			var graph = NewGraph(animator);
			Report("set bools", graph.Run(NewTask<SetAnimatorBoolActionTask>("_animator", animator, "_paramKeys", new List<string> { "on", "error" }, "_paramValues", new List<bool> { true, false })));
			Report("set trigger", graph.Run(NewTask<SetAnimatorTriggerActionTask>("_animator", animator, "_triggerName", "wiggle")));
			Report("set one bool", graph.Run(NewTask<SetSingleAnimatorBoolActionTask>("_animator", animator, "_parameterName", "done", "_parameterValue", true)));
			Report("update animation to yellow", graph.Run(NewTask<UpdateAnimationControllerActionTask>("_updateAnimationController", controller, "_infoTextLocalizationKey", "Update/Downloading", "_goToState", UpdateAnimationControllerState.Yellow)));
			// Sorted, so the printed list does not depend on the order the parameters were set.
			Console.WriteLine("animator: " + string.Join(", ", animator.Parameters.OrderBy(p => p)));
			return animator.GetBool("on") && animator.GetBool("Yellow") ? 0 : 1;
		}

		/// <summary>
		/// Registers four scenes whose builders make one root each. Garage loads single and Menu
		/// additive in the background; Menu is made active and Garage is unloaded, which must leave
		/// Menu alone and active. Garage then reloads in the background, unloading the previous
		/// scene. A scene manager moves to Drive through Loading, and the drive state is set to
		/// Racing. Passes when the first load succeeded, the Menu-only check held, Drive is active
		/// and Racing is stored.
		/// </summary>
		public static int SceneTasks(string[] args)
		{
			EngineLoop.Reset();
			foreach (var name in new[] { "Garage", "Loading", "Drive", "Menu" })
			{
				// Each builder closure captures its own n, so it builds the root of its own scene,
				// such as GarageRoot.
				var n = name;
				SceneManager.RegisterBuilder(n, () => new GameObject(n + "Root"));
			}
			SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("  scene loaded: {0} ({1})", scene.name, mode);
			var graph = NewGraph(new GameObject("Flow").AddComponent<SendReportBehaviour>());
			// The flow's agent must outlive the Single loads; DontDestroyOnLoad on a component
			// keeps its whole object.
			DontDestroy(graph.agent);
			var loaded = graph.Run(NewTask<LoadSceneActionTask>("_sceneToLoad", "Garage", "_loadSceneMode", LoadSceneMode.Single));
			Report("load Garage", loaded);
			var async = NewTask<LoadSceneActionTask>("_sceneToLoad", "Menu", "_loadSceneMode", LoadSceneMode.Additive, "_loadSceneAsync", true);
			Report("load Menu beside it in the background", graph.Run(async));
			// The background load leaves the task running; this waits up to 2 s for it to end
			// before its status is printed.
			EngineLoop.RunUntil(() => !async.isRunning, 2f);
			Report("  then", async.status);
			Report("set Menu active", graph.Run(NewTask<SetActiveSceneActionTask>("_activeScene", "Menu")));
			Report("unload Garage", graph.Run(NewTask<UnloadSceneByNameActionTask>("_sceneName", "Garage")));
			EngineLoop.Frames(2);
			Report("scenes", SceneNames() + "; active " + SceneManager.GetActiveScene().name);
			// Taken here, before the next loads change the scene set.
			var kept = SceneManager.sceneCount == 1 && SceneManager.GetActiveScene().name == "Menu";
			Report("load Garage in the background in its place", graph.Run(async = NewTask<LoadSceneActionTask>("_sceneToLoad", "Garage", "_loadSceneMode", LoadSceneMode.Additive, "_loadSceneAsync", true, "_unloadPrevScene", true)));
			EngineLoop.RunUntil(() => !async.isRunning, 2f);
			EngineLoop.Frames(2);
			Report("  scenes", SceneNames());
			var go = Inactive("SceneManager");
			// The scene manager's object must survive the scene changes of the transition.
			DontDestroy(go);
			var container = Add<SceneManagerContainerBehaviour>(go);
			Add<SceneManagerBehaviour>(go);
			Add<DriveSceneDataBehaviour>(go);
			var driveData = Add<DriveSceneDataContainerBehaviour>(go);
			go.SetActive(true);
			Report("transition to Drive", graph.Run(NewTask<TransitionToSceneActionTask>("_sceneManagerContainer", container, "_transitionScene", "Loading", "_sceneToLoad", "Drive")));
			// Three frames let the transition pass through Loading and reach Drive.
			EngineLoop.Frames(3);
			Report("set the drive state to racing", graph.Run(NewTask<SetDriveSceneStateActionTask>("_driveSceneStateChanger", driveData, "_driveSceneState", DriveState.Racing)));
			Report("scenes", SceneNames());
			return loaded == NodeCanvas.Status.Success && kept && SceneManager.GetActiveScene().name == "Drive" && driveData.DriveSceneState == DriveState.Racing ? 0 : 1;
		}

		/// <summary>
		/// One overload for a component and one for a game object; both mark the whole object to
		/// survive scene loads.
		/// </summary>
		private static void DontDestroy(Component component)
		{
			UnityEngine.Object.DontDestroyOnLoad(component);
		}

		private static void DontDestroy(GameObject go)
		{
			UnityEngine.Object.DontDestroyOnLoad(go);
		}

		/// <summary>
		/// Shows a help module from a prefab through the factory, dismissing on end. Two conditions
		/// are checked before and after their causes: a dismissal with HelpClicked, and a report
		/// from the help monitor. Passes when no module views remain after the dismissal.
		/// </summary>
		public static int ModuleTasks(string[] args)
		{
			EngineLoop.Reset();
			var go = Inactive("Flow");
			var prefab = EngineLoop.Prefab("HelpPopup");
			Add<ModuleBehaviour>(prefab);
			var factory = Add<ModuleFactoryBehaviour>(go, "_viewPrefab", prefab.GetComponent<ModuleBehaviour>());
			var help = Add<SendReportBehaviour>(go);
			go.SetActive(true);
			var graph = NewGraph(factory);
			var show = NewTask<ModuleFactoryActionTask>("_moduleFactory", factory, "_dismissOnEnd", true);
			Report("show the help popup", graph.Run(show));
			Report("popups", string.Join(", ", BaseJobs.Views()));
			var dismissed = NewTask<OnModuleDismissedWithResolutionActionTask>("_moduleFactory", factory, "_expectedResolution", ConditionsV2.ConditionResolution.HelpClicked);
			var reported = NewTask<MonitorReportedConditionTask>("Monitor", help);
			Report("dismissed with HelpClicked yet", graph.Check(dismissed));
			// Dismissing with HelpClicked's integer code is what the dismissed condition waits
			// for.
			UnityEngine.Object.FindObjectOfType<ModuleBehaviour>().Dismiss((int)ConditionsV2.ConditionResolution.HelpClicked);
			EngineLoop.Frame();
			Report("dismissed with HelpClicked now", graph.Check(dismissed));
			Report("the show task", show.status);
			Report("help reported yet", graph.Check(reported));
			help.SendReport();
			Report("help reported now", graph.Check(reported));
			return BaseJobs.Views().Length == 0 ? 0 : 1;
		}

		/// <summary>
		/// Builds the app and its car and connects it, with toy data whose response timeout is 5 s,
		/// then runs 8 s before any task. The tasks set buttons by name, a localized title, the
		/// dropdown to the car's language, and four saved preferences that are read back and
		/// printed. Passes when the caption is French, Race is not interactable and the title is
		/// "Race, now".
		/// </summary>
		public static int UiTasks(string[] args)
		{
			var car = ConnectionJobs.BuildApp();
			DataJobs.LoadSheet();
			var go = Inactive("Settings");
			var buttons = new List<Button> { Add<Button>(Inactive("Drive", go)), Add<Button>(Inactive("Race", go)) };
			var title = Add<Text>(go);
			var dropdown = Add<Dropdown>(go);
			dropdown.options = new List<Dropdown.OptionData> { new Dropdown.OptionData("English"), new Dropdown.OptionData("French"), new Dropdown.OptionData("German") };
			dropdown.captionText = Add<Text>(Inactive("Caption", go));
			go.SetActive(true);
			var data = Inactive("ToyData");
			Add<ToyDataVersionProviderBehaviour>(data, "_lastResponseTimeout", 5f);
			var toyData = Add<ToyDataVersionProviderBehaviourContainer>(data);
			data.SetActive(true);
			CoreStub.Set("audiocrc", "3000");
			EngineLoop.Frame();
			ConnectionJobs.Connect(car);
			EngineLoop.RunFor(8f);
			var graph = NewGraph(title);
			// Buttons are matched by name: Drive gets true and Race false.
			Report("buttons", graph.Run(NewTask<SetButtonInteractableActionTask>("_buttonList", buttons, "_buttonNames", new List<string> { "Drive", "Race" }, "_buttonValues", new List<bool> { true, false })));
			Report("  interactable", string.Join(", ", buttons.Select(b => b.name + " " + b.interactable)));
			Report("localized title", graph.Run(NewTask<SetLocalizedTextActionTask>("_text", title, "_localizationKey", "Menu/Race")));
			Report("  title", title.text);
			// The task's language list is the dropdown's own option texts, in order.
			Report("language list", graph.Run(NewTask<SetDropdownToToyLanguage>("_dropDown", dropdown, "_toyDataVersionProvider", toyData, "_languages", dropdown.options.Select(o => o.text).ToList())));
			Report("  shows", dropdown.captionText.text + " for a car speaking " + toyData.ToyLanguage);
			Report("pending language", graph.Run(NewTask<SetPendingLanguageActionTask>("_languageData", "German", "_languagePrefKey", BaseJobs.Pref(SytavanPrefKeyCategory.AppStats, "PendingLanguageInfo"))));
			Report("launch count +1", graph.Run(NewTask<IncrementSytavanPrefActionTask>("category", SytavanPrefKeyCategory.AppStats, "enumKeyName", "LaunchCount")));
			Report("terms accepted", graph.Run(NewTask<ValneRenSetBoolActionTask>("category", SytavanPrefKeyCategory.AppStats, "enumKeyName", "LegalTermsAccepted", "_desiredValue", true)));
			Report("car name saved", graph.Run(NewTask<ValneRenSetStringActionTask>("category", SytavanPrefKeyCategory.ToyStats, "enumKeyName", "ToyName", "_valueToSet", "LM-1A2B")));
			// Read back through PlayerPrefsAdapter with the same categories and keys the tasks
			// wrote.
			Report("  saved", string.Format("pending {0}, launches {1}, terms {2}, car {3}", PlayerPrefsAdapter.GetString(AppStats.PendingLanguageInfo),
				PlayerPrefsAdapter.GetInt(AppStats.LaunchCount), PlayerPrefsAdapter.GetBool(AppStats.LegalTermsAccepted), PlayerPrefsAdapter.GetString(ToyStats.ToyName)));
			return dropdown.captionText.text == "French" && !buttons[1].interactable && title.text == "Race, now" ? 0 : 1;
		}

		/// <summary>
		/// Connects the car or fails at once. The tasks cover a collision condition, animation
		/// bundle 12, a one-shot sound at sector 40 stopped right away, two Bluetooth status
		/// requests and a soft sleep. The collision condition is checked before detection is
		/// enabled and again after a collision is pushed. Passes when the Bluetooth task ends in
		/// Success and CoreStub's sleep value is "soft".
		/// </summary>
		public static int CarTasks(string[] args)
		{
			var car = ConnectionJobs.BuildApp();
			var bluetooth = Add<BluetoothStatusProviderContainerBehaviour>(Inactive("Bluetooth"));
			bluetooth.gameObject.SetActive(true);
			if (!ConnectionJobs.Connect(car))
				return SdkJobs.Fail("no car connected");
			var graph = NewGraph(car);
			// Marks CoreStub's traffic so that Settle later waits on what these tasks sent.
			var mark = CoreStub.Count;
			var collision = NewTask<AsyncMessageConditionTask>("TriggerMessageType", Sytavan.AsyncMessage.AsyncMessageType.CollisionDetected, "ToyAdapter", car);
			Report("collision yet", graph.Check(collision));
			var animation = NewTask<ExecuteAnimationProfileActionTask>("ToyAdapter", car, "AnimationBundleId", (byte)12);
			Report("run animation 12", graph.Run(animation));
			var sound = NewTask<PlayLMQAudioClipActionTask>("_toyAdapter", car, "_clipStartingSector", 40, "_playbackMode", Sytavan.AudioPlaybackMode.OneShot);
			Report("play sound at sector 40", graph.Run(sound));
			// Stopped right away; the status left after Stop is printed.
			sound.Stop();
			Report("  its state left", sound.status);
			var askBluetooth = NewTask<RequestBluetoothStatusActionTask>("_bluetoothStatusProvider", bluetooth);
			// The same task object runs twice, each run followed by two frames and a print of its
			// status.
			for (var i = 1; i <= 2; i++)
			{
				Report("ask for Bluetooth (" + i + ")", graph.Run(askBluetooth));
				EngineLoop.Frames(2);
				Report("  then", askBluetooth.status);
			}
			// Detection is switched on before the collision is pushed.
			car.EnableCollisionDetection();
			EngineLoop.Frame();
			CoreStub.Push("collision");
			EngineLoop.Frames(2);
			Report("collision now", graph.Check(collision));
			Report("soft sleep", graph.Run(NewTask<Cars.SMActionTask.ToyActions.SoftSleepActionTask>("_toyAdapter", car)));
			SdkJobs.Settle(mark);
			return askBluetooth.status == NodeCanvas.Status.Success && CoreStub.Get("sleep") == "soft" ? 0 : 1;
		}

		/// <summary>
		/// Ends a task with failure, waits 0.5 s with each wait type while timing it, posts a sound
		/// event and rolls dice. It then checks the network through a local HTTP listener. Passes
		/// when the network was reached and the chime's event was posted; the dice count is only
		/// printed.
		/// </summary>
		public static int FlowTasks(string[] args)
		{
			EngineLoop.Reset();
			var graph = NewGraph(new GameObject("Flow").AddComponent<SendReportBehaviour>());
			Report("end with failure", graph.Run(NewTask<EndActionActionTask>("Success", false)));
			foreach (WaitActionTypes type in Enum.GetValues(typeof(WaitActionTypes)))
			{
				var wait = NewTask<WaitActionTask>("_waitActionType", type, "_secondsToWait", 0.5f);
				// Time.time before and after gives the measured wait, printed with two decimals.
				var start = Time.time;
				graph.Run(wait);
				EngineLoop.RunUntil(() => !wait.isRunning, 2f);
				Report("wait " + type, string.Format("{0} after {1:F2} s", wait.status, Time.time - start));
			}
			var chime = Add<AkAmbient>(Inactive("Chime"), "eventID", 1201);
			// Counted before the post, so Skip keeps only entries from this task; the entry "1201
			// on Chime" joins the event id and the object's name.
			var posted = AkSoundEngine.Posted.Count;
			Report("post the chime's sound event", graph.Run(NewTask<PostWwiseEventActionTask>("_event", chime)));
			var chimed = AkSoundEngine.Posted.Skip(posted).Contains("1201 on Chime");
			// Checked 60 times; only the number of passing checks is printed.
			var dice = NewTask<RandomNumberConditionTask>("MaxNumber", 6, "ConditionPassNumber", 6);
			Report("sixes in 60 rolls", Enumerable.Range(0, 60).Count(i => graph.Check(dice)));
			var listener = new HttpListener();
			// A port from 18000 to 18999 taken from the process id; process 4321 gives 18321.
			var port = 18000 + Environment.ProcessId % 1000;
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			// Answers a single request with status 200 and closes it.
			listener.BeginGetContext(r => { var c = listener.EndGetContext(r); c.Response.StatusCode = 200; c.Response.Close(); }, null);
			Environment.SetEnvironmentVariable("CARS_HOST_MAP", "www.bing.com=127.0.0.1:" + port);
			try
			{
				var online = NewTask<NetworkConnectionConditionTask>("_networkAvailable", true, "_pingsPerSecond", 0);
				// Polls the condition each step until it passes or 5 s go by, with pings per
				// second set to 0.
				var answered = EngineLoop.RunUntil(() => graph.Check(online), 5f);
				Report("network reached (through this machine)", answered);
				return answered && chimed ? 0 : 1;
			}
			finally
			{
				// Runs whatever the result: the variable is cleared and the listener closed.
				Environment.SetEnvironmentVariable("CARS_HOST_MAP", null);
				listener.Close();
			}
		}

		/// <summary>
		/// Wires a handler wrapper to the presentation's Ended event, reading its ResolutionCode.
		/// The condition is told to save that value. Once the start and end conditions run, the
		/// condition should pass and leave ClickedOption2's code on the blackboard under
		/// Ended_ResolutionCode.
		/// </summary>
		public static int EventTask(string[] args)
		{
			EngineLoop.Reset();
			var go = Inactive("Presenter");
			var start = Add<StartManuallyConditionBehaviour>(go);
			var end = Add<StartManuallyConditionBehaviour>(go, "_resolution", ConditionsV2.ConditionResolution.ClickedOption2);
			var presentation = BaseJobs.Presentation(go, "Popup", new ConditionsV2.AbstractPassiveConditionBehaviour[0], start, end);
			var wrapper = Add<EventHandlerWrapperBehaviour>(go, "_targetObject", go, "_targetType", new TypeReferences.ClassTypeReference(typeof(ModulePresentationBehaviour)),
				"_eventName", "Ended", "_propertyName", "ResolutionCode");
			go.SetActive(true);
			var graph = NewGraph(wrapper);
			var ended = NewTask<CSharpEventConditionTask>("EventWrapper", wrapper, "_shouldSaveParameterValue", true);
			Report("ended yet", graph.Check(ended));
			// Start before end; the end condition's resolution, ClickedOption2, is what Ended
			// carries.
			start.StartCondition();
			end.StartCondition();
			Report("ended now", graph.Check(ended));
			Report("blackboard Ended_ResolutionCode", graph.blackboard.GetValue<int>("Ended_ResolutionCode"));
			return graph.blackboard.GetValue<int>("Ended_ResolutionCode") == (int)ConditionsV2.ConditionResolution.ClickedOption2 ? 0 : 1;
		}

		/// <summary>The app's scene manager, as its first scene holds it.</summary>
		public static void StartSceneManager()
		{
			// The manager is added while its object is off and is activated afterwards.
			var managerObject = Inactive("SceneManager");
			Add<SceneManagerBehaviour>(managerObject);
			managerObject.SetActive(true);
		}

		/// <summary>The loaded scenes' names.</summary>
		public static string SceneNames()
		{
			// The scene names joined in SceneManager's index order, such as "Menu, Garage".
			return string.Join(", ", Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name));
		}

		/// <summary>The general popup's scene: header, message and three buttons; Continue turns it off
		/// with code 0, Cancel and Close with code 1.</summary>
		public static void RegisterPopupScene()
		{
			// The builder runs on each load of PopupGeneral. It puts the Animator and the close
			// reporter, as the off reporter, on the root, and the header, message, buttons and
			// button texts on named children. Popups ends a close by sending that reporter's
			// report.
			SceneManager.RegisterBuilder("PopupGeneral", () =>
			{
				var root = Inactive("Popup");
				var close = Add<SendReportBehaviour>(root);
				var popup = Add<PopupGeneralSceneModuleBehaviour>(root, "_animator", Add<Animator>(root), "_offReporter", close, "_headerText", Add<Text>(Inactive("Header", root)),
					"_messageText", Add<Text>(Inactive("Message", root)), "_continueButton", Add<Button>(Inactive("Continue", root)), "_cancelButton", Add<Button>(Inactive("Cancel", root)),
					"_closeButton", Add<Button>(Inactive("Close", root)), "_continueButtonText", Add<Text>(Inactive("ContinueText", root)), "_cancelButtonText", Add<Text>(Inactive("CancelText", root)));
				popup.ContinueButton.onClick.AddListener(() => popup.TurnOff(0));
				popup.CancelButton.onClick.AddListener(() => popup.TurnOff(1));
				popup.CloseButton.onClick.AddListener(() => popup.TurnOff(1));
				root.SetActive(true);
			});
		}

		/// <summary>
		/// Loads a general popup through its factory with header, message and two button keys,
		/// prints its texts, cancels it with code 1, then closes it with the off report. Passes
		/// when the code is 1, the module is gone and ToyStatus returns true.
		/// </summary>
		public static int Popups(string[] args)
		{
			var car = ConnectionJobs.BuildApp();
			DataJobs.LoadSheet();
			StartSceneManager();
			RegisterPopupScene();
			var go = Inactive("Flow");
			var factory = Add<Cars.ModulePresentation.SceneModules.PopupGeneralSceneModuleFactoryBehaviour>(go, "_sceneName", "PopupGeneral", "HeaderLocKey", "Menu/Drive", "MessageLocKey", "Menu/Race",
				"ContinueButtonActive", true, "CancelButtonActive", true, "ContinueLocKey", "Menu/Drive", "CancelLocKey", "Menu/Race");
			var dismissCode = -1;
			// The assignment inside the call both stores the code and prints it.
			factory.SceneModuleDismissed += (s, e) => Report("popup dismissed with code", dismissCode = e.Int);
			factory.SceneModuleUnloaded += (s, e) => Report("popup scene", "unloaded");
			go.SetActive(true);
			Console.WriteLine("a general popup");
			factory.Load();
			EngineLoop.Frames(3);
			var popupModule = UnityEngine.Object.FindObjectOfType<PopupGeneralSceneModuleBehaviour>();
			// Empty texts are left out of the printed list.
			Report("shown", string.Join(" / ", popupModule.GetComponentsInChildren<Text>().Select(t => t.text).Where(t => t != "")));
			Console.WriteLine("Cancel tapped; its closing animation ends");
			popupModule.CancelButton.onClick.Invoke();
			// Cancel only turns the popup off with code 1; the off report ends its closing.
			popupModule.GetComponent<SendReportBehaviour>().SendReport();
			EngineLoop.Frames(3);
			var generalGone = dismissCode == 1 && UnityEngine.Object.FindObjectOfType<PopupGeneralSceneModuleBehaviour>() == null;
			return generalGone && ToyStatus(go, car) ? 0 : 1;
		}

		/// <summary>The car's status overlay: on the charger, lost and looked for, Bluetooth off, back again.</summary>
		private static bool ToyStatus(GameObject flow, Cars.ToyAdapter.LMQToyAdapterContainerBehaviour car)
		{
			var scene = Inactive("ConnectionScene");
			var connectionEvent = Add<ToyConnectionEvent>(scene, "_bluetoothDisconnectTimeoutSeconds", 2f, "OnToyConnected", new UnityEngine.Events.UnityEvent(),
				"OnToyDisconnected", new UnityEngine.Events.UnityEvent(), "OnBluetoothEnabled", new UnityEngine.Events.UnityEvent(), "OnBluetoothDisabled", new UnityEngine.Events.UnityEvent());
			Add<ToyDataVersionProviderBehaviour>(scene, "_lastResponseTimeout", 5f);
			var toyData = Add<ToyDataVersionProviderBehaviourContainer>(scene);
			var plugin = Add<Cars.Sensors.ToyPluginStateBehaviour>(scene);
			scene.SetActive(true);
			ConnectionJobs.Connect(car);
			EngineLoop.RunFor(6f);
			SceneManager.RegisterBuilder("ToyNotification", () =>
			{
				var root = Inactive("Notification");
				Add<ToyNotificationSceneModuleBehaviour>(root, "_connectionEvent", connectionEvent, "_toyData", toyData, "_animator", Add<Animator>(root),
					"_carAnimator", Add<Animator>(Inactive("Car", root)), "_pluginState", plugin, "_unloadOnOff", true, "_offReporter", Add<SendReportBehaviour>(root),
					"_titleText", Add<Text>(Inactive("Title", root)), "_descriptionText", Add<Text>(Inactive("Description", root)), "_pluginDescriptionText", Add<Text>(Inactive("PluginText", root)),
					"_continueButton", Add<Button>(Inactive("Continue", root)), "_pluginImageGameObject", Inactive("PluginImage", root),
					"_bluetoothTitleLocKey", "Menu/Race", "_bluetoothTriggerName", "bluetooth", "_disconnectedTitleLocKey", "Menu/Drive", "_disconnectedTriggerName", "disconnected",
					"_pluginTitleLocKey", "Menu/Drive", "_pluginTriggerName", "plugin", "_criticalBatteryTitleLocKey", "Menu/Race", "_criticalBatteryTriggerName", "battery");
				root.SetActive(true);
			});
			var factory = Add<ToyNotificationSceneModuleFactoryBehaviour>(flow, "_sceneName", "ToyNotification");
			factory.SceneModuleUnloaded += (s, e) => Report("status overlay", "unloaded");
			Console.WriteLine("the car's status: put it on the charger");
			factory.LoadPluginNotification(false);
			EngineLoop.Frames(3);
			var module = UnityEngine.Object.FindObjectOfType<ToyNotificationSceneModuleBehaviour>();
			var animator = module.GetComponent<Animator>();
			var triggers = new[] { "plugin", "disconnected", "bluetooth", "battery" };
			Func<string> shown = () =>
			{
				// The controller takes up a trigger as it moves to its state.
				var set = string.Join(", ", triggers.Where(animator.GetBool));
				// Resetting every trigger after reading makes the next call list only triggers set
				// since this one.
				foreach (var trigger in triggers)
					animator.ResetTrigger(trigger);
				// Gives "on, plugin, title …": the second comma field is the triggers, which the
				// final check compares.
				return (animator.GetBool("on") ? "on" : "off") + ", " + (set == "" ? "no new state" : set) + ", title " + module.GetComponentsInChildren<Text>()[0].text;
			};
			Report("shown", shown());
			Console.WriteLine("the car drives out of range");
			var mark = CoreStub.Count;
			CoreStub.Push("drop", "away");
			EngineLoop.RunFor(20f);
			// Counts the b:lookfortoys commands sent since the drop was pushed; the result must be
			// exactly 2.
			var searches = CoreStub.Received(mark).Count(c => c.StartsWith("b:lookfortoys"));
			Report("shown", shown() + ", searches in 20 s: " + searches);
			Console.WriteLine("the phone's Bluetooth is turned off, then on");
			CoreStub.Set("bluetooth", "off");
			// The state is asked for again after each change, so the connection event sees it.
			connectionEvent.RequestBluetoothState();
			EngineLoop.Frames(2);
			Report("shown", shown());
			CoreStub.Set("bluetooth", "on");
			connectionEvent.RequestBluetoothState();
			EngineLoop.Frames(2);
			Report("shown", shown());
			Console.WriteLine("the car is back");
			CoreStub.Push("advertise");
			// The car is back once advertise is pushed; waits up to 2 s for Connected.
			EngineLoop.RunUntil(() => car.State == Sytavan.ToyState.Connected, 2f);
			EngineLoop.Frames(2);
			Report("shown", shown());
			Console.WriteLine("the car is on its charger");
			CoreStub.Set("batterystate", "charging");
			car.RequestBatteryState();
			EngineLoop.Frames(3);
			Report("shown", shown());
			// The module's off report closes it; closed is true when none remains three frames
			// later.
			module.GetComponent<SendReportBehaviour>().SendReport();
			EngineLoop.Frames(3);
			var closed = UnityEngine.Object.FindObjectOfType<ToyNotificationSceneModuleBehaviour>() == null;
			Console.WriteLine("the overlays the drive screen loads, each when its condition comes: Bluetooth off, the car lost, its battery low");
			// From here the overlays load only from these connection events and the battery check.
			connectionEvent.OnBluetoothDisabled.AddListener(factory.LoadBluetoothDisabledNotification);
			connectionEvent.OnToyDisconnected.AddListener(factory.LoadDisconnectedNotification);
			var overlays = new List<string>();
			// Waits three frames, records "none" or the shown state, and closes any module it
			// found.
			Action overlay = () =>
			{
				EngineLoop.Frames(3);
				module = UnityEngine.Object.FindObjectOfType<ToyNotificationSceneModuleBehaviour>();
				animator = module == null ? null : module.GetComponent<Animator>();
				overlays.Add(module == null ? "none" : shown());
				Report("shown", overlays.Last());
				if (module != null)
					module.GetComponent<SendReportBehaviour>().SendReport();
				EngineLoop.Frames(3);
			};
			CoreStub.Set("bluetooth", "off");
			connectionEvent.RequestBluetoothState();
			overlay();
			CoreStub.Set("bluetooth", "on");
			connectionEvent.RequestBluetoothState();
			CoreStub.Push("drop", "away");
			EngineLoop.RunFor(3f);
			overlay();
			CoreStub.Push("advertise");
			EngineLoop.RunUntil(() => car.State == Sytavan.ToyState.Connected, 2f);
			var graph = NewGraph(car);
			var batteryChanged = NewTask<Cars.SMConditions.AsyncMessageConditionTask>("TriggerMessageType", Sytavan.AsyncMessage.AsyncMessageType.BatteryStateChanged, "ToyAdapter", car);
			// The result of this first check is dropped; only the check after the critical battery
			// message decides whether that overlay loads.
			graph.Check(batteryChanged);
			CoreStub.Push("text", "a:battstatechange(state=crit;)");
			EngineLoop.Frames(2);
			if (graph.Check(batteryChanged))
				factory.LoadCriticalBatteryNotification();
			overlay();
			// An overlay read as "on, bluetooth, title …" contributes "bluetooth".
			return searches == 2 && closed && string.Join("; ", overlays.Select(o => o.Split(',')[1].Trim())) == "bluetooth; disconnected; battery";
		}

		/// <summary>
		/// Builds a drive scene and a tutorial whose populator is made when LoadTutorialReporter
		/// reports, with two pages keyed Menu/Drive and Menu/Race and the seen flag under
		/// Tutorial/Drive. The scene-loaded report comes first, and help follows when the flag was
		/// saved earlier. The pages then go next, back, and next twice. Two lessons follow on a
		/// touch pad: a 2.1 s drag and two 1.1 s boost holds, against 2 s durations. Passes when
		/// the flag is saved, the animator's on bool is false and the lessons come as joystick then
		/// boost.
		/// </summary>
		public static int Tutorial(string[] args)
		{
			Cars.ToyAdapter.LMQToyAdapterContainerBehaviour car;
			var driving = DriveJobs.DriveScene(out car);
			DataJobs.LoadSheet();
			var go = Inactive("DriveTutorial");
			var next = Add<SendReportBehaviour>(go);
			var prev = Add<SendReportBehaviour>(go);
			var sceneLoaded = Add<SendReportBehaviour>(go);
			var help = Add<SendReportBehaviour>(go);
			var animator = Add<Animator>(go);
			var step = Add<Text>(Inactive("Step", go));
			var description = Add<Text>(Inactive("Description", go));
			var controller = Add<TutorialControllerBehaviour>(go, "_tutorialAnimator", animator, "_nextReporter", next, "_prevReporter", prev, "_headerText", Add<Text>(Inactive("Header", go)),
				"_descriptionText", description, "_stepNumber", step);
			var seen = BaseJobs.Pref(SytavanPrefKeyCategory.Tutorial, "Drive");
			var reporter = Add<LoadTutorialReporterBehaviour>(go, "_helpButtonReporter", help, "_valneRenKey", seen, "_sceneLoadedReporter", sceneLoaded);
			reporter.Reported += (s, e) =>
			{
				Console.WriteLine("  the tutorial opens");
				Add<TutorialControllerPopulatorBehaviour>(Inactive("Populator"), "_tutorialController", controller, "_valneRenKey", seen, "_tutorialType", TutorialType.drive,
					"_numberOfSteps", 2, "_tutorialKeys", new List<string> { "Menu/Drive", "Menu/Race" }).gameObject.SetActive(true);
			};
			var image = Add<DisplayAndHideImageBehaviour>(go, "_image", Add<Image>(Inactive("Arrow", go)));
			controller.TutorialStopped += (s, e) => Console.WriteLine("  the tutorial ends");
			go.SetActive(true);
			EngineLoop.Frame();
			// Read before any report; PlayerPrefs keep the flag between runs.
			var seenBefore = PlayerPrefsAdapter.GetBool(ValneRen.Tutorial.Drive);
			Console.WriteLine("the drive scene loads; the tutorial was seen before: " + seenBefore);
			sceneLoaded.SendReport();
			if (seenBefore)
			{
				Console.WriteLine("the help button");
				help.SendReport();
			}
			Report("page", step.text + ": " + description.text);
			image.Show();
			next.SendReport();
			Report("page", step.text + ": " + description.text);
			prev.SendReport();
			Report("page", step.text + ": " + description.text);
			image.Hide();
			next.SendReport();
			next.SendReport();
			Report("seen saved", PlayerPrefsAdapter.GetBool(ValneRen.Tutorial.Drive));
			Console.WriteLine("the drive lesson: the joystick dragged for 2 s, then boost held twice for 1.1 s");
			DriveJobs.MainCamera();
			var pad = DriveJobs.Widget("TouchPad", 500f, 300f, 200f);
			var drag = Add<Drive.DragTouchBehaviour>(pad, "_cameraContainer", Add<MainCameraContainerBehaviour>(pad));
			var boost = Add<Cars.Driving.BoostSpeedScaleOnHoldBehaviour>(pad, "_drivingController", driving, "_boostSpeedScale", 1.2f);
			var lessons = new List<string>();
			Add<DetectUseJoystickForDurationBehaviour>(pad, "_dragTouch", drag, "_dragDuration", 2f).Reported += (s, e) => lessons.Add("joystick");
			Add<DetectBoostingForDurationBehaviour>(pad, "_boostOnHold", boost, "_duration", 2f).Reported += (s, e) => lessons.Add("boost");
			pad.SetActive(true);
			EngineLoop.Frame();
			var touch = DriveJobs.Touch(500f, 300f);
			drag.OnPointerDown(touch);
			// 21 moves of 4 px on each axis, 0.1 s apart, end at (584, 384) after 2.1 s, past the
			// 2 s the joystick lesson needs.
			for (var i = 1; i <= 21; i++)
			{
				touch.position = new Vector2(500f + i * 4f, 300f + i * 4f);
				drag.OnDrag(touch);
				EngineLoop.RunFor(0.1f);
			}
			drag.OnPointerUp(touch);
			Report("  lessons done", string.Join(", ", lessons.Distinct()));
			// A single 1.1 s hold is shorter than the 2 s duration; the lessons are printed after
			// each hold to show when boost joins.
			for (var i = 0; i < 2; i++)
			{
				boost.OnPointerDown(touch);
				EngineLoop.RunFor(1.1f);
				boost.OnPointerUp(touch);
				EngineLoop.RunFor(0.5f);
				Report("  lessons done after a boost", string.Join(", ", lessons.Distinct()));
			}
			return PlayerPrefsAdapter.GetBool(ValneRen.Tutorial.Drive) && !animator.GetBool("on") && string.Join(",", lessons.Distinct()) == "joystick,boost" ? 0 : 1;
		}
	}
}
