/*
 * Builds a Pit Stop Panic scene out of the game's behaviours and runs scripted checks against it.
 * Each check returns 0 when its conditions hold and 1 otherwise. Build wires the tray, lanes, game
 * manager, score system and menu with SceneBuilder's Add and Inactive, loads a localisation sheet,
 * activates the root and runs one frame. The jobs then play the player: menu clicks through
 * Button.onClick, monitor reports through SendReport, and icon taps through Tap. They advance time
 * with Run, which also plays the animator states the lanes and icons wait on. RepairUntil and
 * Repair layer a simple repairing player on top of Run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AssemblyCSharp;
using Cars.AnimatorUtilities;
using Cars.PitStopPanic;
using Cars.PitStopPanic.GameEvents;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneBuilder;

namespace Host
{
	/// <summary>Pit Stop Panic, the repair game (Cars.PitStopPanic), in a scene the host builds as the
	/// game's scene would be.</summary>
	public static class PitStopJobs
	{
		/// <summary>
		/// Lazily yields one Job per check, in a fixed order, as name, printed description and
		/// entry point; each enumeration creates fresh Job objects.
		/// </summary>
		public static IEnumerable<Job> All
		{
			get
			{
				yield return new Job("pitstoppanic", "play from the menu: a level, cars in free lanes, pause, game over, a new game on Medium into its next level, one on Hard to its end", PlayFromMenu);
				yield return new Job("pittray", "the icon tray: icons slide in, merge into combos of up to four, the oldest falls off; a held icon merges", Tray);
				yield return new Job("pitscore", "the score and wrenches at the end, with the localized congratulation", Score);
				yield return new Job("pitevents", "the game's events for sounds and car reactions, and its sounds", GameEvents);
				yield return new Job("racepit", "the pit stop of a race: repairs from its collisions and distance, the race paused with the game", RacePit);
				yield return new Job("pittutorial", "the game's tutorial: eight pages showing a part, a combo and a blank block, remembered once done", Tutorial);
				yield return new Job("pitrepair", "repair a car: tap a tray icon, tap its lane, until the car drives out", RepairCar);
			}
		}

		/// <summary>The parts of the game's scene a job plays with.</summary>
		public class PitScene
		{
			public PitStopPanicGameManagerBehaviour Game;
			public Animator MenuAnimator;
			/// <summary>
			/// Build fills these buttons; Medium and Hard are assigned inside the argument list
			/// that wires the menu, so they are set by the time Build returns.
			/// </summary>
			public Button Easy, Medium, Hard, NewGame;
			/// <summary>
			/// Countdown's SendReport starts the chosen level after a difficulty button. Paused and
			/// UnPaused sit on the menu object, and UnPaused also drives the pause-clearing
			/// behaviour.
			/// </summary>
			public SendReportBehaviour Countdown, Paused, UnPaused;
			public SendReportOnGameCompletedBehaviour Completed;
			public CarLanesManagerBehaviour Lanes;
			public RepairIconSpawnerTrayManagerBehaviour Tray;
			public RepairIconMatchBehaviour Match;
			public PitStopPanicScoreSystemBehaviour Score;
		}

		/// <summary>A level of the game: cars in it, at once, delays, timer, icons and the repair kinds.</summary>
		public static PitStopPanicGameStrategy Level(int index)
		{
			// Skips the first RepairType value, as the lanes' need icons do, and widens the kinds
			// with integer division: levels 0-4 take 2 kinds, level 10 takes 4 and level 19 takes
			// 5.
			var kinds = Enum.GetValues(typeof(RepairType)).Cast<RepairType>().Skip(1).Take(2 + index / 5).ToList();
			// The first argument grows every four levels: 2 at level 0 and 6 at level 19. The last
			// two floats move linearly, so at level 10 they are 0.075 and 1.0 and at level 19 they
			// are 0.12 and 0.55.
			return new PitStopPanicGameStrategy(2 + index / 4, 2, 1f, 2f, 1f, 0.025f + index * 0.005f, 1.5f - index * 0.05f, 0, kinds);
		}

		/// <summary>
		/// laneCount sets how many car lanes are built. newScene false keeps the current scene, so
		/// RacePit's race and this game share one scene.
		/// </summary>
		public static PitScene Build(int laneCount = 2, bool newScene = true)
		{
			if (newScene)
				SdkJobs.StartScene();
			// The single sheet row gives psp_congratulations in two languages; the Score job
			// expects its "#" to be replaced by the wrench count in the English text.
			var sheet = SdkServiceJobs.WriteFile("PitStopSheet.txt", "Key,Type,Desc,English [en],French [fr]\npsp_congratulations,Text,,You earned # wrenches!,Tu gagnes # cl\u00e9s !\n");
			DataJobs.LoadSheet(sheet);
			var pit = new PitScene();
			// The root stays inactive while the behaviours below get their serialized fields; it
			// is activated only once all of them are wired.
			var root = Inactive("PitStopPanic");
			// All enum values, the first included, get an "on" and an "off" sprite, so the
			// provider can resolve any kind the tray or lanes ask for.
			var kinds = Enum.GetValues(typeof(RepairType)).Cast<RepairType>().ToList();
			var provider = Add<RepairIconDataProviderBehaviour>(root, "_activeSpriteRepairTypes", kinds.Select(k => new Sprite { name = k + " on" }).ToList(),
				"_inactiveSpriteRepairTypes", kinds.Select(k => new Sprite { name = k + " off" }).ToList());
			// The tray icon prefab is a 100x100 RectTransform with an Animator whose "Applied"
			// state is reported on entry, and the tappable icon listens for that report. Run plays
			// "Applied" for applied icons so the report fires.
			var icon = EngineLoop.Prefab("RepairIcon");
			icon.AddComponent<RectTransform>().sizeDelta = new Vector2(100f, 100f);
			var iconAnimator = Add<Animator>(icon);
			iconAnimator.AddBehaviour<ReportStateEnterAndExitStateMachineBehaviour>("Applied");
			var iconStates = Add<AnimatorStateChangedReporterBehaviour>(icon, "_animator", iconAnimator);
			Add<TappableRepairIconBehaviour>(icon, "_iconImage", Add<Image>(icon), "_animator", iconAnimator,
				"_stateReporter", Add<ReportOnAnimatorStateEnteredBehaviour>(icon, "_animatorStateChangedReporter", iconStates, "_stateName", "Applied"));
			var trayObject = Inactive("Tray", root);
			// The tray is 600 units wide with 10 units of padding between icons; room for only a
			// few 100-unit icons is what makes the oldest one fall off the end.
			trayObject.AddComponent<RectTransform>().sizeDelta = new Vector2(600f, 100f);
			pit.Tray = Add<RepairIconSpawnerTrayManagerBehaviour>(trayObject, "_repairIconProvider", provider, "_tappableIconPrefab", icon,
				"_spawnContainer", trayObject.GetComponent<RectTransform>(), "_iconPadding", 10f);
			// The remover takes the spawner itself, so removal acts on the same list Describe and
			// the jobs read through SpawnedRepairIcons.
			Add<RepairIconSpawnerRemoverBehaviour>(trayObject, "_spawner", pit.Tray);
			var lanes = new List<CarLaneBehaviour>();
			for (var i = 0; i < laneCount; i++)
			{
				var laneObject = Inactive("Lane" + i, root);
				var animator = Add<Animator>(laneObject);
				// The lane animator reports entry into "Gone", the state Run plays once a lane's
				// "on" bool turns false, which lets the lane learn that its car has left.
				animator.AddBehaviour<CarAnimateStateMachineReporterBehaviour>("Gone");
				// Each lane gets two need icons for every kind after the first, so one car can
				// show the same kind twice.
				var icons = kinds.Skip(1).Concat(kinds.Skip(1)).Select(k =>
				{
					var iconObject = Inactive(k + "Need", laneObject);
					return Add<CarRepairIconBehaviour>(iconObject, "_image", Add<Image>(iconObject), "_repairType", k, "_animator", Add<Animator>(iconObject));
				}).ToList();
				// The lane's SendReportBehaviour is its button monitor; Repair sends that report
				// as the tap on the lane after a tray icon is selected.
				var lane = Add<CarLaneBehaviour>(laneObject, "_repairIcons", icons, "_repairCanvasGroup", Add<CanvasGroup>(laneObject), "_animator", animator,
					"_buttonMonitor", Add<SendReportBehaviour>(laneObject), "_carTimer", Add<CarTimerBehaviour>(laneObject, "_carTimer", Add<Slider>(laneObject)),
					"_animationEndedMonitor", Add<AnimationStateMachineAbstractMonitorBehaviour>(laneObject, "_animator", animator));
				// Set is used after creation because the populator needs the finished lane, and
				// the lane needs the populator.
				Set(lane, "_iconPopulator", Add<CarLaneRepairIconPopulatorBehaviour>(laneObject, "_carLane", lane));
				// Both dialogs are forced inactive so the summary behaviour's activation is the
				// only thing that can show them; PlayFromMenu reads success.activeSelf when a car
				// is repaired.
				var dialogs = new[] { Inactive("SuccessDialog", laneObject), Inactive("FailureDialog", laneObject) };
				foreach (var dialog in dialogs)
					dialog.SetActive(false);
				Add<RepairsSummaryBehaviour>(laneObject, "_lane", lane, "_successDialog", dialogs[0], "_failureDialog", dialogs[1]);
				lanes.Add(lane);
			}
			pit.Lanes = Add<CarLanesManagerBehaviour>(root, "_carLanes", lanes, "_iconProvider", provider);
			pit.Match = Add<RepairIconMatchBehaviour>(root, "_repairIconSpawnerTray", pit.Tray, "_laneManager", pit.Lanes);
			pit.Countdown = Add<SendReportBehaviour>(root);
			// Twenty levels, indices 0-19. The same list goes to the strategy behaviour and to the
			// game manager, so Level(10) and Level(19) describe levels the manager actually plays.
			var levels = Enumerable.Range(0, 20).Select(Level).ToList();
			Add<PitStopPanicGameStrategyBehaviour>(root, "_pitStopPanicGameStrategies", levels);
			// With _gameOverLaneFailCount at 2, a game with no repairs should end once two cars
			// run out of time; PlayFromMenu's Easy stage relies on that with a 90 s cap.
			pit.Game = Add<PitStopPanicGameManagerBehaviour>(root, "_countdownCompleteReporter", pit.Countdown, "_strategies", levels,
				"_laneManager", pit.Lanes, "_repairIconSpawner", pit.Tray, "_gameOverLaneFailCount", 2);
			pit.Completed = Add<SendReportOnGameCompletedBehaviour>(root, "_animationCompleted", Add<Cars.Game.ReportOnGameFinished>(root, "_game", pit.Game));
			Add<SpawnedIconMoverBehaviour>(trayObject, "_iconSpawner", pit.Tray, "_animationMovementCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f), "_gameManager", pit.Game);
			var scoreObject = Inactive("Score", root);
			// Score text fields are created in this order, ScoreText, Wrenches, Congratulations,
			// which is the order the Score job reads back as texts[0..2]. The three wrench award
			// levels pair with the three Wrench images.
			pit.Score = Add<PitStopPanicScoreSystemBehaviour>(scoreObject, "_carLanes", pit.Lanes, "_gameManager", pit.Game, "_iconMatcher", pit.Match,
				"_scoreTextField", Add<Text>(Inactive("ScoreText", scoreObject)), "_repairPointValues", new List<int> { 10, 25, 45, 70 }, "_wrenchAwardLevels", new List<int> { 20, 60, 120 },
				"_laneSucceededPointValue", 50, "_laneSucceededPointValuePerPercent", 1, "_laneSucceededPercentThreshold", 0.2f,
				"_wrenchesEarnedTextField", Add<Text>(Inactive("Wrenches", scoreObject)), "_wrenchesAvailableTextField", Add<Text>(Inactive("Congratulations", scoreObject)),
				"_wrenchImageGameObjects", Enumerable.Range(1, 3).Select(i => Inactive("Wrench" + i, scoreObject)).ToList());
			var menuObject = Inactive("Menu", root);
			pit.MenuAnimator = Add<Animator>(menuObject);
			pit.Easy = Add<Button>(Inactive("Easy", menuObject));
			pit.NewGame = Add<Button>(Inactive("NewGame", menuObject));
			pit.Paused = Add<SendReportBehaviour>(menuObject);
			pit.UnPaused = Add<SendReportBehaviour>(menuObject);
			// The menu toggles its Animator's "on" bool, which the jobs read to tell whether the
			// menu shows.
			Add<PitStopPanicMenu>(menuObject, "_gameManager", pit.Game, "_animator", pit.MenuAnimator, "_animatorOnBool", "on", "_easyButton", pit.Easy,
				"_mediumButton", pit.Medium = Add<Button>(Inactive("Medium", menuObject)), "_hardButton", pit.Hard = Add<Button>(Inactive("Hard", menuObject)), "_newGameButton", pit.NewGame,
				"_pausedReporter", pit.Paused, "_unPausedReporter", pit.UnPaused, "_gameOverNewGameButton", Add<Button>(Inactive("GameOverNewGame", menuObject)));
			// A report from UnPaused sets the game's pause to false; pausing itself comes from the
			// menu's own _pausedReporter.
			Add<Cars.Game.SetGamePauseOnReported>(menuObject, "_monitors", new ModulePresentationV2.AbstractMonitorBehaviour[] { pit.UnPaused }, "_game", pit.Game, "_pause", false);
			root.SetActive(true);
			// One frame after activation lets the new behaviours start before any job clicks or
			// reports.
			EngineLoop.Frame();
			return pit;
		}

		/// <summary>Runs the frames and plays the lane controllers' part: a car whose lane turned "on" off
		/// drives out of sight.</summary>
		public static bool Run(PitScene pit, float seconds, Func<bool> until = null)
		{
			// The lambda runs every frame until it returns true or the seconds run out; the bool
			// comes from EngineLoop.RunUntil.
			return EngineLoop.RunUntil(() =>
			{
				// Plays, for each occupied lane, the states that follow its "on" bool. When "on"
				// is off the car is sent to "Gone". When it is on again while still "Gone", the
				// car goes back to "InPit" so a newly arrived car is in the pit.
				foreach (var lane in pit.Lanes.CarLanes.Where(l => !l.Vacant))
				{
					var animator = lane.GetComponent<Animator>();
					if (!animator.GetBool("on") && !animator.GetCurrentAnimatorStateInfo(0).IsName("Gone"))
						animator.Play("Gone");
					else if (animator.GetBool("on") && animator.GetCurrentAnimatorStateInfo(0).IsName("Gone"))
						animator.Play("InPit");
				}
				// ToList takes a snapshot first, so playing states does not enumerate the tray's
				// live list while applied icons may leave it.
				foreach (var icon in pit.Tray.SpawnedRepairIcons.Where(i => i.IsApplied && !i.Animator.GetCurrentAnimatorStateInfo(0).IsName("Applied")).ToList())
					icon.Animator.Play("Applied");
				// With no condition the loop never stops early and runs the whole span.
				return until != null && until();
			}, seconds);
		}

		public static string Describe(PitScene pit)
		{
			// Builds a line such as "Lane0 needs Gas, Oil | tray: Gas Oilx2"; a multiplier is
			// shown only above 1.
			return string.Join("; ", pit.Lanes.CarLanes.Select(l => l.name + (l.Vacant ? " free" : " needs " + string.Join(", ", l.GetAllActiveIcons().Select(i => i.RepairType)))))
				+ " | tray: " + string.Join(" ", pit.Tray.SpawnedRepairIcons.Select(i => i.RepairType + (i.Multiplier > 1 ? "x" + i.Multiplier : "")));
		}

		public static int PlayFromMenu(string[] args)
		{
			var pit = Build();
			pit.Game.GameStarted += (s, e) => Console.WriteLine("the game starts");
			pit.Game.GameFinished += (s, e) => Console.WriteLine("game over at {0:F1} s", Time.time);
			var completed = 0;
			// Starts true and is ANDed with each repaired car's success dialog state, so a single
			// repair whose dialog is hidden fails the job.
			var successShown = true;
			pit.Completed.Reported += (s, e) => { completed++; Console.WriteLine("  the game's end reported at {0:F1} s", Time.time); };
			foreach (var lane in pit.Lanes.CarLanes)
			{
				var name = lane.name;
				var failure = lane.transform.Find("FailureDialog").gameObject;
				lane.LaneInitialized += (s, e) => Console.WriteLine("  a car arrives in {0} at {1:F1} s", name, Time.time);
				lane.RepairsFailed += (s, e) => Console.WriteLine("  the car in {0} runs out of time at {1:F1} s; its failure dialog shows: {2}", name, Time.time, failure.activeSelf);
				var success = lane.transform.Find("SuccessDialog").gameObject;
				lane.RepairsSucceeded += (s, e) =>
				{
					Console.WriteLine("  the car in {0} is repaired at {1:F1} s; its success dialog shows: {2}", name, Time.time, success.activeSelf);
					successShown &= success.activeSelf;
				};
			}
			Console.WriteLine("Easy, then the countdown");
			// The difficulty click selects the level and the countdown report starts it; four
			// seconds of frames let cars arrive before the state is printed.
			pit.Easy.onClick.Invoke();
			pit.Countdown.SendReport();
			Run(pit, 4f);
			Console.WriteLine(Describe(pit));
			Console.WriteLine("pause");
			pit.Paused.SendReport();
			var paused = pit.Game.IsPaused;
			// Snapshots each lane's timer while paused; after three more seconds the sequence must
			// be unchanged for frozen to be true.
			var before = pit.Lanes.CarLanes.Select(l => l.GetComponent<CarTimerBehaviour>().TimerValue).ToList();
			Run(pit, 3f);
			var frozen = before.SequenceEqual(pit.Lanes.CarLanes.Select(l => l.GetComponent<CarTimerBehaviour>().TimerValue));
			Console.WriteLine("paused: {0}, the timers stood still: {1}, menu on: {2}", paused, frozen, pit.MenuAnimator.GetBool("on"));
			pit.UnPaused.SendReport();
			var resumed = !pit.Game.IsPaused;
			Console.WriteLine("resume: the game runs again: {0}", resumed);
			var over = false;
			// A second GameFinished handler, added after the logging one, lets the loop below stop
			// as soon as the Easy game ends with no repairs made.
			pit.Game.GameFinished += (s, e) => over = true;
			Run(pit, 90f, () => over);
			var easyOver = over;
			Console.WriteLine("menu on: {0}", pit.MenuAnimator.GetBool("on"));
			Console.WriteLine("new game");
			// A new game must empty every lane; cleared is checked at the end.
			pit.NewGame.onClick.Invoke();
			Console.WriteLine(Describe(pit));
			var cleared = pit.Lanes.CarLanes.All(l => l.Vacant);
			Console.WriteLine("Medium: the player repairs every car of its first level, then the tray's kinds on the next");
			var repaired = 0;
			foreach (var lane in pit.Lanes.CarLanes)
				lane.AnimateCarOutCompleted_Success += (s, e) => repaired++;
			pit.Medium.onClick.Invoke();
			pit.Countdown.SendReport();
			RepairUntil(pit, () => repaired == 4, 120f);
			// Read right after the fourth repair, then compared at return with Level(10)'s
			// TimeBetweenRepairIconSpawning as the interval of the level that follows.
			var interval = pit.Tray.TimeBetweenSpawning;
			var kinds = new HashSet<RepairType>();
			// For ten seconds of further play, records which kinds the tray creates, so the
			// printout shows the new level's kind set.
			pit.Tray.RepairIconCreated += (s, e) => kinds.Add(e.RepairIcon.RepairType);
			var stop = Time.time + 10f;
			RepairUntil(pit, () => Time.time > stop, 20f);
			Console.WriteLine("  4 cars repaired: on the next level the tray spawns every {0:F2} s and offers {1}", interval, string.Join(", ", kinds.OrderBy(k => k)));
			Console.WriteLine("a new game on Hard, the last level: the player repairs every car");
			pit.NewGame.onClick.Invoke();
			// The repaired handlers from the Medium stage stay attached, so only the counter is
			// reset. Failures are counted from here on, and over is cleared for the Hard game.
			repaired = 0;
			var failed = 0;
			foreach (var lane in pit.Lanes.CarLanes)
				lane.AnimateCarOutCompleted_Fail += (s, e) => failed++;
			over = false;
			pit.Hard.onClick.Invoke();
			pit.Countdown.SendReport();
			RepairUntil(pit, () => over, 300f);
			// Two extra seconds let the end-of-game report and menu come after GameFinished before
			// the totals print.
			Run(pit, 2f);
			Console.WriteLine("  {0} cars repaired, {1} lost; the menu shows: {2}; the game's end reported {3} times", repaired, failed, pit.MenuAnimator.GetBool("on"), completed);
			// repaired + failed must equal Level(19)'s car count, so every car of the last level
			// has to leave the pit one way or the other.
			return paused && frozen && resumed && easyOver && over && successShown && cleared && Mathf.Approximately(interval, Level(10).TimeBetweenRepairIconSpawning) && repaired + failed == Level(19).TotalNumberOfCarsToSpawn ? 0 : 1;
		}

		public static int Tray(string[] args)
		{
			// One lane is enough here because only the tray's behaviour is watched.
			var pit = Build(1);
			var combos = new List<int>();
			var fallen = 0;
			UnityEngine.Object.FindObjectOfType<SpawnedIconMoverBehaviour>().ComboCreated += (s, e) =>
			{
				combos.Add(e.ComboValue);
				Console.WriteLine("  combo: {0} x{1} at {2:F1} s", e.RepairType, e.ComboValue, Time.time);
			};
			pit.Tray.RepairIconDestroyed += (s, e) =>
			{
				// Only destroyed icons at positive local x are counted as having fallen off the
				// end; others leaving the tray are not counted.
				if (e.RepairIcon.transform.localPosition.x > 0)
				{
					fallen++;
					Console.WriteLine("  {0} x{1} falls off the end at {2:F1} s", e.RepairIcon.RepairType, e.RepairIcon.Multiplier, Time.time);
				}
			};
			pit.Easy.onClick.Invoke();
			pit.Countdown.SendReport();
			// Six 5-second stretches with a printout after each show icons sliding in and merging
			// over 30 s.
			for (var i = 0; i < 6; i++)
			{
				Run(pit, 5f);
				Console.WriteLine("{0:F0} s: {1}", Time.time, Describe(pit));
			}
			Console.WriteLine("the newest icon held, while it still slides towards an older icon of its kind, until it merges with it");
			TappableRepairIconBehaviour held = null;
			var heldMultiplier = 0;
			var heldCombo = "";
			var namesHeld = false;
			UnityEngine.Object.FindObjectOfType<SpawnedIconMoverBehaviour>().ComboCreated += (s, e) =>
			{
				// Records just the first combo after the held icon's multiplier changed while it
				// stayed selected. namesHeld is true if that combo names the held icon's kind and
				// new multiplier.
				if (held != null && held.Selected && held.Multiplier != heldMultiplier && heldCombo == "")
				{
					heldCombo = string.Format("the combo names {0} x{1}; the held icon is {2} x{3}", e.RepairType, e.ComboValue, held.RepairType, held.Multiplier);
					namesHeld = e.RepairType == held.RepairType && e.ComboValue == held.Multiplier;
				}
			};
			Run(pit, 90f, () =>
			{
				var icons = pit.Tray.SpawnedRepairIcons;
				// Holds the newest icon only when nothing is held and it can merge with its
				// neighbour within four: Gas x1 next to Gas x2 gives 3 and is taken, while x2 next
				// to x3 gives 5 and is not.
				if ((held == null || !held.Selected) && icons.Count > 1 && icons[icons.Count - 1].RepairType == icons[icons.Count - 2].RepairType &&
					icons[icons.Count - 1].Multiplier + icons[icons.Count - 2].Multiplier <= 4)
				{
					Tap(held = icons[icons.Count - 1]);
					heldMultiplier = held.Multiplier;
				}
				// Ends the 90 s run as soon as the held merge was recorded.
				return heldCombo != "";
			});
			Console.WriteLine("  " + heldCombo);
			// Passes when at least one combo was seen, none went above four, at least one icon
			// fell off and the held icon's combo named it.
			return combos.Count > 0 && combos.Max() <= 4 && fallen > 0 && namesHeld ? 0 : 1;
		}

		public static int Score(string[] args)
		{
			var pit = Build(1);
			var lane = pit.Lanes.CarLanes[0];
			// Hierarchy order gives ScoreText, Wrenches and Congratulations as texts[0], [1] and
			// [2].
			var texts = pit.Score.GetComponentsInChildren<Text>();
			pit.Easy.onClick.Invoke();
			pit.Countdown.SendReport();
			Run(pit, 5f, () => !lane.Vacant);
			// ToList fixes the needs before repairing, because each repair changes the lane's
			// active icons.
			foreach (var need in lane.GetAllActiveIcons().Select(i => i.RepairType).ToList())
			{
				Repair(pit, lane, need);
				Console.WriteLine("repaired {0}: score {1}", need, texts[0].text);
			}
			// Waits up to two seconds for the repaired car to leave, so the lane-success points
			// are in the score read next.
			Run(pit, 2f, () => lane.Vacant);
			var score = pit.Score.Score;
			var wrenches = pit.Score.WrenchesEarned;
			Console.WriteLine("car out: score {0}, wrenches {1}", score, wrenches);
			// Ending the game with a new game fills the wrench and congratulation texts, and the
			// active Wrench1..3 images are then listed by name.
			pit.NewGame.onClick.Invoke();
			Console.WriteLine("at the end: {0} wrench(es), \"{1}\", shown {2}", texts[1].text, texts[2].text,
				string.Join(" ", pit.Score.GetComponentsInChildren<Transform>(true).Where(t => t.name.StartsWith("Wrench") && char.IsDigit(t.name.Last()) && t.gameObject.activeSelf).Select(t => t.name)));
			// The score must exceed 50, and the congratulation must be the sheet's English text
			// with the earned wrench count in place of "#".
			return score > 50 && texts[2].text == string.Format("You earned {0} wrenches!", wrenches) ? 0 : 1;
		}

		public static int GameEvents(string[] args)
		{
			var pit = Build(1);
			var lane = pit.Lanes.CarLanes[0];
			// The events' object stays inactive while each event behaviour gets its fields; it is
			// activated after the sounds are wired.
			var go = Inactive("GameEvents");
			var triggered = new List<string>();
			var mover = UnityEngine.Object.FindObjectOfType<SpawnedIconMoverBehaviour>();
			var lanes = new[] { lane };
			// The settings make the events fire on the first chance: combo count 1 at 100 %, a
			// wrong repair between every 1 and 1 repairs, and a timer threshold of 0.1.
			foreach (var gameEvent in new Cars.GameEvent.AbstractGameEventBehaviour[] {
				Add<PitStopPanicGameStartEventBehaviour>(go, "_gameManager", pit.Game),
				Add<PitStopPanicGameWinEventBehaviour>(go, "_gameManager", pit.Game, "_scoreSystem", pit.Score),
				Add<PitStopPanicGameFailEventBehaviour>(go, "_gameManager", pit.Game, "_scoreSystem", pit.Score),
				Add<PitStopPanicComboAppliedEventBehaviour>(go, "_iconMatcher", pit.Match, "_comboCount", 1, "_eventPercentage", 1f),
				Add<PitStopPanicComboEventBehaviour>(go, "_carLanes", lanes, "_iconMover", mover, "_repairType", RepairType.Gas),
				Add<PitStopPanicRepairAvailableEventBehaviour>(go, "_carLanes", lanes, "_iconSpawner", pit.Tray, "_matchBehaviour", pit.Match,
					"_minNumberOfRepairRequirements", 0, "_maxNumberOfRepairRequirements", 0, "_repairType", RepairType.Gas),
				Add<PitStopPanicWrongRepairEventBehaviour>(go, "_matchBehaviour", pit.Match, "_minNumberOfRepairsBetweenTrigger", 1, "_maxNumberOfRepairsBetweenTrigger", 1),
				Add<LMQRepairedWithTimerRemainingEventBehaviour>(go, "_carLane", lane, "_timerRemainingThreshold", 0.1f) })
			{
				var name = gameEvent.GetType().Name;
				gameEvent.EventTriggered += (s, e) => { triggered.Add(name); Console.WriteLine("  game event: " + name); };
			}
			// Makes one inactive child per sound with its own event id, so the posted list shows
			// which sounds played.
			Func<string, int, AkAmbient> sound = (name, id) => Add<AkAmbient>(Inactive(name, go), "eventID", id);
			Add<CarLaneSoundsBehaviour>(go, "_carLanes", lanes.ToList(), "_carStop", sound("CarStop", 4001), "_carGo", sound("CarGo", 4002), "_carGoBroken", sound("CarGoBroken", 4003),
				"_batteryRepair", sound("Battery", 4004), "_gasRepair", sound("Gas", 4005), "_gearRepair", sound("Gear", 4006), "_oilRepair", sound("Oil", 4007),
				"_bounusTime", sound("Bonus", 4008), "_incorrectRepair", sound("Incorrect", 4009), "_tireRepair", sound("Tire", 4010));
			Add<RepairIconMatchSoundsBehaviour>(go, "_repairIcons", pit.Match, "_2CreateCombo", sound("Combo2", 4011), "_3CreateCombo", sound("Combo3", 4012), "_4CreateCombo", sound("Combo4", 4013));
			Add<RepairIconSpawnerTrayManagerSoundBehaviour>(go, "_iconSpawner", pit.Tray, "_iconCreatedSound", sound("IconCreated", 4014));
			go.SetActive(true);
			// Remembers how many sounds were posted before the game starts, so only this run's
			// sounds are printed.
			var posted = AkSoundEngine.Posted.Count;
			pit.Easy.onClick.Invoke();
			pit.Countdown.SendReport();
			Run(pit, 5f, () => !lane.Vacant);
			var needs = lane.GetAllActiveIcons().Select(i => i.RepairType).ToList();
			// needs[0] is repaired twice before the other kinds; the expected list below includes
			// the wrong-repair event.
			Repair(pit, lane, needs[0]);
			Repair(pit, lane, needs[0]);
			foreach (var kind in needs.Skip(1))
				Repair(pit, lane, kind);
			Run(pit, 2f, () => lane.Vacant);
			pit.NewGame.onClick.Invoke();
			Console.WriteLine("sounds: " + string.Join(", ", AkSoundEngine.Posted.Skip(posted).Distinct()));
			var expected = new[] { "PitStopPanicGameStartEventBehaviour", "PitStopPanicComboAppliedEventBehaviour", "PitStopPanicWrongRepairEventBehaviour",
				"LMQRepairedWithTimerRemainingEventBehaviour", "PitStopPanicGameWinEventBehaviour" };
			// All five expected events must have fired, and the fail event must not have fired for
			// a car that was fully repaired.
			return expected.All(triggered.Contains) && !triggered.Contains("PitStopPanicGameFailEventBehaviour") ? 0 : 1;
		}

		public static int RacePit(string[] args)
		{
			var race = RaceJobs.BuildRace(2);
			// Reports when the race calls for a pit stop; both the pit strategy and the start-time
			// handler listen to it.
			var pitCall = Add<Cars.Racing.ReportOnPitStopRequired>(race.Root, "_raceManager", race.Race);
			race.Root.SetActive(true);
			// Built into the race's scene, so the strategy behaviour finds the race's
			// DriveSceneDataContainerBehaviour with FindObjectOfType.
			var pit = Build(1, false);
			var go = Inactive("PitFromRace");
			// Collision repairs add Tire repairs, two per entry, and distance repairs add one Oil.
			// RacePit later expects exactly two Tire needs on the car.
			Add<StartPitStopStrategyFromRaceOnReported>(go, "_monitor", pitCall, "_driveSceneContainer", UnityEngine.Object.FindObjectOfType<Cars.UI.DriveScene.DriveSceneDataContainerBehaviour>(),
				"_gameManager", pit.Game, "_collisionRepairs", Items(typeof(StartPitStopStrategyFromRaceOnReported), "RepairTypeAmmount", new object[] { "RepairType", RepairType.Tire, "NumberOfRepairs", 2 }),
				"_drivingDistanceRepairs", Items(typeof(StartPitStopStrategyFromRaceOnReported), "RepairTypeAmmount", new object[] { "RepairType", RepairType.Oil, "NumberOfRepairs", 1 }));
			go.SetActive(true);
			var start = -1f;
			pitCall.Reported += (s, e) =>
			{
				ConnectionJobs.Print("the pit crew is called");
				start = Time.time;
			};
			// One frame lets the new behaviours start before the race gets its track and begins.
			EngineLoop.Frame();
			race.Race.SetTrackData(race.Track);
			race.Race.StartGame();
			RaceJobs.DriveOn(1f, 0.5f);
			Console.WriteLine("two bumps");
			// Two collisions are pushed half a second apart, each followed by driving, so the race
			// has collisions to turn into repairs before the pit call is checked.
			CoreStub.Push("collision");
			RaceJobs.DriveOn(0.5f, 0.5f);
			CoreStub.Push("collision");
			RaceJobs.DriveOn(0.5f, 0.5f);
			if (start < 0f)
				return SdkJobs.Fail("the race did not call the pit crew");
			var lane = pit.Lanes.CarLanes[0];
			Run(pit, 5f, () => !lane.Vacant);
			// Seconds between the pit call and the car's arrival in the lane; the result requires
			// at least 1.99 s.
			var arrived = Time.time - start;
			Console.WriteLine("the car is in the pit {0:F1} s after the call: {1}", arrived, Describe(pit));
			// Pausing the pit game must pause the race, and unpausing must resume it, which the
			// return checks on race.Race.IsPaused.
			pit.Paused.SendReport();
			var racePaused = race.Race.IsPaused;
			pit.UnPaused.SendReport();
			Console.WriteLine("pausing the pit game pauses the race: {0}; unpaused again: {1}", racePaused, !race.Race.IsPaused);
			var needs = lane.GetAllActiveIcons().Select(i => i.RepairType).ToList();
			return needs.Count(n => n == RepairType.Tire) == 2 && arrived >= 1.99f && racePaused && !race.Race.IsPaused ? 0 : 1;
		}

		public static int Tutorial(string[] args)
		{
			SdkJobs.StartScene();
			// Eight page texts whose localisation keys PitTutorial/1..8 are written into the sheet
			// below and passed to the controller in the same order.
			var pages = new[] { "Cars come in", "Each needs parts", "Tap a part and then the car", "Same parts join up", "Up to four", "Beat the timer", "Wrong parts cost you", "A blank block is useless" };
			DataJobs.LoadSheet(SdkServiceJobs.WriteFile("PitTutorialSheet.txt", "Key,Type,Desc,English [en]\n" +
				string.Concat(pages.Select((p, i) => "PitTutorial/" + (i + 1) + ",Text,," + p + "\n"))));
			var go = Inactive("PitTutorial");
			var next = Add<SendReportBehaviour>(go);
			var prev = Add<SendReportBehaviour>(go);
			var step = Add<Text>(Inactive("Step", go));
			var description = Add<Text>(Inactive("Description", go));
			var tutorial = Add<Cars.TutorialSystem.TutorialControllerBehaviour>(go, "_tutorialAnimator", Add<Animator>(go), "_nextReporter", next, "_prevReporter", prev,
				"_headerText", Add<Text>(Inactive("Header", go)), "_descriptionText", description, "_stepNumber", step);
			var laneAnimator = Add<Animator>(Inactive("Lane", go));
			var parts = new[] { "SinglePart", "DoublePart", "NullBlock" }.Select(n => Inactive(n, go)).ToArray();
			// The controller keeps its completion under this pref key; the "seen before" and
			// "remembered" lines read it through PlayerPrefsAdapter.
			Add<PitStopTutorialControllerBehaviour>(go, "_tutorialController", tutorial, "_valneRenKey", BaseJobs.Pref(ValneRen.SytavanPrefKeyCategory.Tutorial, "PitStop"),
				"_tutorialType", Cars.TutorialSystem.TutorialType.pitstop, "_numberOfSteps", pages.Length, "_tutorialKeys", pages.Select((p, i) => "PitTutorial/" + (i + 1)).ToList(),
				"_laneAnimator", laneAnimator, "_singlePart", parts[0], "_doublePart", parts[1], "_nullBlock", parts[2]);
			tutorial.TutorialStopped += (s, e) => Console.WriteLine("the tutorial ends");
			Console.WriteLine("the tutorial was seen before: " + ValneRen.PlayerPrefsAdapter.GetBool(ValneRen.Tutorial.PitStop));
			go.SetActive(true);
			// Prints the step, the description and the active part objects in brackets, for
			// example "2: Each needs parts [SinglePart]".
			Func<string> shown = () => step.text + ": " + description.text + " [" + string.Join(" ", parts.Where(p => p.activeSelf).Select(p => p.name)) + "]";
			Console.WriteLine(shown());
			// Pages forward through all eight pages and keeps each shown string for the checks at
			// return.
			var seen = BaseJobs.PageThrough(next, pages.Length, shown);
			// Steps back once, then forward twice, so the tutorial is paged past its end and its
			// completion can be read.
			prev.SendReport();
			Console.WriteLine("back: " + shown());
			next.SendReport();
			next.SendReport();
			var done = ValneRen.PlayerPrefsAdapter.GetBool(ValneRen.Tutorial.PitStop);
			Console.WriteLine("remembered: " + done);
			// Passes only if completion was remembered and entries 1, 2 and 6 of the paged strings
			// show the single part, the double part and the blank block.
			return done && seen[1].EndsWith("[SinglePart]") && seen[2].EndsWith("[DoublePart]") && seen[6].EndsWith("[NullBlock]") ? 0 : 1;
		}

		/// <summary>A tap on an icon of the tray: the finger goes down and up.</summary>
		public static void Tap(TappableRepairIconBehaviour icon)
		{
			// Down then up with no event data is a complete tap; Repeat calls this twice to test
			// that a second tap deselects.
			icon.OnPointerDown(null);
			icon.OnPointerUp(null);
		}

		/// <summary>The player repairs the cars that come in, need by need with the tray's icons, the most urgent
		/// car first, until the condition holds.</summary>
		public static bool RepairUntil(PitScene pit, Func<bool> until, float seconds)
		{
			// The deadline is checked only between steps, and a single Repair can wait up to 20 s,
			// so the loop can run past seconds.
			var end = Time.time + seconds;
			while (!until() && Time.time < end)
			{
				// Orders occupied lanes by ascending TimerValue and takes the first need whose
				// kind has an unapplied icon in the tray.
				var need = pit.Lanes.CarLanes.Where(l => !l.Vacant).OrderBy(l => l.GetComponent<CarTimerBehaviour>().TimerValue)
					.SelectMany(l => l.GetAllActiveIcons().Select(i => new { Lane = l, i.RepairType }))
					.FirstOrDefault(n => pit.Tray.SpawnedRepairIcons.Any(i => i.RepairType == n.RepairType && !i.IsApplied));
				// With nothing repairable, one tenth of a second of frames passes and the search
				// runs again.
				if (need == null)
					Run(pit, 0.1f, until);
				else
					Repair(pit, need.Lane, need.RepairType);
			}
			// Returns the condition, not whether the time ran out, so callers can tell success
			// from a timeout.
			return until();
		}

		/// <summary>Waits for an icon of the kind in the tray and taps it, then the lane.</summary>
		public static bool Repair(PitScene pit, CarLaneBehaviour lane, RepairType kind)
		{
			// Applied icons are skipped because they are still in the tray while they play their
			// "Applied" state.
			Func<TappableRepairIconBehaviour> find = () => pit.Tray.SpawnedRepairIcons.FirstOrDefault(i => i.RepairType == kind && !i.IsApplied);
			// Waits up to 20 s for an icon of the kind and gives up with false if none appears.
			if (!Run(pit, 20f, () => find() != null))
				return false;
			Tap(find());
			// The lane's button report delivers the selected icon to that lane.
			lane.GetComponent<SendReportBehaviour>().SendReport();
			return true;
		}

		public static int RepairCar(string[] args)
		{
			var pit = Build(1);
			var lane = pit.Lanes.CarLanes[0];
			// Set only by the car-out animations, so the job can tell a repaired car from a lost
			// one.
			var outcome = "";
			lane.RepairMade += (s, e) => Console.WriteLine("  repaired: " + e.RepairType);
			lane.InncorrectRepairAttemped += (s, e) => Console.WriteLine("  wrong repair");
			lane.RepairsSucceeded += (s, e) => Console.WriteLine("  all repairs done with {0:F2} of the timer left", e.TimerRemaining);
			lane.AnimateCarOutCompleted_Success += (s, e) => outcome = "repaired";
			lane.AnimateCarOutCompleted_Fail += (s, e) => outcome = "failed";
			pit.Easy.onClick.Invoke();
			pit.Countdown.SendReport();
			Run(pit, 5f, () => !lane.Vacant);
			Console.WriteLine(Describe(pit));
			var needs = lane.GetAllActiveIcons().Select(i => i.RepairType).ToList();
			// The double tap comes before any repair; the icon should not stay selected, and the
			// return requires that.
			var stillSelected = Repeat(pit, needs[0]);
			Console.WriteLine("tap a {0} icon twice: selected {1}", needs[0], stillSelected);
			Repair(pit, lane, needs[0]);
			Console.WriteLine(Describe(pit));
			Console.WriteLine("a second {0} icon on the same car", needs[0]);
			// A second icon of the same kind is sent to the car, and the two seconds that follow
			// let its result show before the remaining kinds are repaired.
			Repair(pit, lane, needs[0]);
			Run(pit, 2f);
			Console.WriteLine(Describe(pit));
			foreach (var kind in needs.Skip(1))
				Repair(pit, lane, kind);
			Run(pit, 3f, () => outcome != "");
			Console.WriteLine("the car: " + outcome);
			// Passes when the car drives out repaired and the double-tapped icon ended up
			// deselected.
			return outcome == "repaired" && !stillSelected ? 0 : 1;
		}

		/// <summary>Taps an icon of the kind twice and tells whether it stays selected.</summary>
		private static bool Repeat(PitScene pit, RepairType kind)
		{
			// Waits up to 10 s for an icon of the kind; the icon is then taken from the tray
			// whether or not it has been applied.
			Run(pit, 10f, () => pit.Tray.SpawnedRepairIcons.Any(i => i.RepairType == kind));
			var icon = pit.Tray.SpawnedRepairIcons.First(i => i.RepairType == kind);
			Tap(icon);
			Tap(icon);
			return icon.Selected;
		}
	}
}
