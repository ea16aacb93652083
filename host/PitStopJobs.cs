using System;
using System.Collections.Generic;
using System.Linq;
using AssemblyCSharp;
using Cars.AnimatorUtilities;
using Cars.PitStopPanic;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneBuilder;

namespace Host
{
	/// <summary>Pit Stop Panic, the repair game (Cars.PitStopPanic), in a scene the host builds as the
	/// game's scene would be.</summary>
	public static class PitStopJobs
	{
		public static IEnumerable<Job> All
		{
			get
			{
				yield return new Job("pitstoppanic", "play from the menu: a level, cars in free lanes, pause, game over, a new game", PlayFromMenu);
				yield return new Job("pitrepair", "repair a car: tap a tray icon, tap its lane, until the car drives out", RepairCar);
			}
		}

		/// <summary>The parts of the game's scene a job plays with.</summary>
		public class PitScene
		{
			public PitStopPanicGameManagerBehaviour Game;
			public PitStopPanicMenu Menu;
			public Animator MenuAnimator;
			public Button Easy, NewGame;
			public SendReportBehaviour Countdown, Paused, UnPaused;
			public CarLanesManagerBehaviour Lanes;
			public RepairIconSpawnerTrayManagerBehaviour Tray;
			public RepairIconMatchBehaviour Match;
		}

		/// <summary>A level of the game: cars in it, at once, delays, timer, icons and the repair kinds.</summary>
		public static PitStopPanicGameStrategy Level(int index)
		{
			var kinds = Enum.GetValues(typeof(RepairType)).Cast<RepairType>().Skip(1).Take(2 + index / 5).ToList();
			return new PitStopPanicGameStrategy(2 + index / 4, 2, 1f, 2f, 1f, 0.05f + index * 0.005f, 1.5f, 0, kinds);
		}

		public static PitScene Build(int laneCount = 2)
		{
			SdkJobs.StartScene();
			var pit = new PitScene();
			var root = Inactive("PitStopPanic");
			var kinds = Enum.GetValues(typeof(RepairType)).Cast<RepairType>().ToList();
			var provider = Add<RepairIconDataProviderBehaviour>(root, "_activeSpriteRepairTypes", kinds.Select(k => new Sprite { name = k + " on" }).ToList(),
				"_inactiveSpriteRepairTypes", kinds.Select(k => new Sprite { name = k + " off" }).ToList());
			var icon = EngineLoop.Prefab("RepairIcon");
			icon.AddComponent<RectTransform>().sizeDelta = new Vector2(100f, 100f);
			var iconAnimator = Add<Animator>(icon);
			iconAnimator.AddBehaviour<ReportStateEnterAndExitStateMachineBehaviour>("Applied");
			var iconStates = Add<AnimatorStateChangedReporterBehaviour>(icon, "_animator", iconAnimator);
			Add<TappableRepairIconBehaviour>(icon, "_iconImage", Add<Image>(icon), "_animator", iconAnimator,
				"_stateReporter", Add<ReportOnAnimatorStateEnteredBehaviour>(icon, "_animatorStateChangedReporter", iconStates, "_stateName", "Applied"));
			var trayObject = Inactive("Tray", root);
			trayObject.AddComponent<RectTransform>().sizeDelta = new Vector2(600f, 100f);
			pit.Tray = Add<RepairIconSpawnerTrayManagerBehaviour>(trayObject, "_repairIconProvider", provider, "_tappableIconPrefab", icon,
				"_spawnContainer", trayObject.GetComponent<RectTransform>(), "_iconPadding", 10f);
			Add<RepairIconSpawnerRemoverBehaviour>(trayObject, "_spawner", pit.Tray);
			var lanes = new List<CarLaneBehaviour>();
			for (var i = 0; i < laneCount; i++)
			{
				var laneObject = Inactive("Lane" + i, root);
				var animator = Add<Animator>(laneObject);
				animator.AddBehaviour<CarAnimateStateMachineReporterBehaviour>("Gone");
				var icons = kinds.Skip(1).Select(k =>
				{
					var iconObject = Inactive(k + "Need", laneObject);
					return Add<CarRepairIconBehaviour>(iconObject, "_image", Add<Image>(iconObject), "_repairType", k, "_animator", Add<Animator>(iconObject));
				}).ToList();
				var lane = Add<CarLaneBehaviour>(laneObject, "_repairIcons", icons, "_repairCanvasGroup", Add<CanvasGroup>(laneObject), "_animator", animator,
					"_buttonMonitor", Add<SendReportBehaviour>(laneObject), "_carTimer", Add<CarTimerBehaviour>(laneObject, "_carTimer", Add<Slider>(laneObject)),
					"_animationEndedMonitor", Add<AnimationStateMachineAbstractMonitorBehaviour>(laneObject, "_animator", animator));
				Set(lane, "_iconPopulator", Add<CarLaneRepairIconPopulatorBehaviour>(laneObject, "_carLane", lane));
				lanes.Add(lane);
			}
			pit.Lanes = Add<CarLanesManagerBehaviour>(root, "_carLanes", lanes, "_iconProvider", provider);
			pit.Match = Add<RepairIconMatchBehaviour>(root, "_repairIconSpawnerTray", pit.Tray, "_laneManager", pit.Lanes);
			pit.Countdown = Add<SendReportBehaviour>(root);
			pit.Game = Add<PitStopPanicGameManagerBehaviour>(root, "_countdownCompleteReporter", pit.Countdown, "_strategies", Enumerable.Range(0, 20).Select(Level).ToList(),
				"_laneManager", pit.Lanes, "_repairIconSpawner", pit.Tray, "_gameOverLaneFailCount", 2);
			Add<SpawnedIconMoverBehaviour>(trayObject, "_iconSpawner", pit.Tray, "_animationMovementCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f), "_gameManager", pit.Game);
			var menuObject = Inactive("Menu", root);
			pit.MenuAnimator = Add<Animator>(menuObject);
			pit.Easy = Add<Button>(Inactive("Easy", menuObject));
			pit.NewGame = Add<Button>(Inactive("NewGame", menuObject));
			pit.Paused = Add<SendReportBehaviour>(menuObject);
			pit.UnPaused = Add<SendReportBehaviour>(menuObject);
			pit.Menu = Add<PitStopPanicMenu>(menuObject, "_gameManager", pit.Game, "_animator", pit.MenuAnimator, "_animatorOnBool", "on", "_easyButton", pit.Easy,
				"_mediumButton", Add<Button>(Inactive("Medium", menuObject)), "_hardButton", Add<Button>(Inactive("Hard", menuObject)), "_newGameButton", pit.NewGame,
				"_pausedReporter", pit.Paused, "_unPausedReporter", pit.UnPaused, "_gameOverNewGameButton", Add<Button>(Inactive("GameOverNewGame", menuObject)));
			root.SetActive(true);
			EngineLoop.Frame();
			return pit;
		}

		/// <summary>Runs the frames and plays the lane controllers' part: a car whose lane turned "on" off
		/// drives out of sight.</summary>
		public static bool Run(PitScene pit, float seconds, Func<bool> until = null)
		{
			return EngineLoop.RunUntil(() =>
			{
				foreach (var lane in pit.Lanes.CarLanes.Where(l => !l.Vacant))
				{
					var animator = lane.GetComponent<Animator>();
					if (!animator.GetBool("on") && animator.GetCurrentAnimatorStateInfo(0).IsName("Gone") == false)
						animator.Play("Gone");
					else if (animator.GetBool("on") && animator.GetCurrentAnimatorStateInfo(0).IsName("Gone"))
						animator.Play("InPit");
				}
				foreach (var icon in pit.Tray.SpawnedRepairIcons.Where(i => i.IsApplied && !i.Animator.GetCurrentAnimatorStateInfo(0).IsName("Applied")).ToList())
					icon.Animator.Play("Applied");
				return until != null && until();
			}, seconds);
		}

		public static string Describe(PitScene pit)
		{
			return string.Join("; ", pit.Lanes.CarLanes.Select(l => l.name + (l.Vacant ? " free" : " needs " + string.Join(", ", l.GetAllActiveIcons().Select(i => i.RepairType)))))
				+ " | tray: " + string.Join(" ", pit.Tray.SpawnedRepairIcons.Select(i => i.RepairType + (i.Multiplier > 1 ? "x" + i.Multiplier : "")));
		}

		public static int PlayFromMenu(string[] args)
		{
			var pit = Build();
			pit.Game.GameStarted += (s, e) => Console.WriteLine("the game starts");
			pit.Game.GameFinished += (s, e) => Console.WriteLine("game over at {0:F1} s", Time.time);
			foreach (var lane in pit.Lanes.CarLanes)
			{
				var name = lane.name;
				lane.LaneInitialized += (s, e) => Console.WriteLine("  a car arrives in {0} at {1:F1} s", name, Time.time);
				lane.RepairsFailed += (s, e) => Console.WriteLine("  the car in {0} runs out of time at {1:F1} s", name, Time.time);
			}
			Console.WriteLine("Easy, then the countdown");
			pit.Easy.onClick.Invoke();
			pit.Countdown.SendReport();
			Run(pit, 4f);
			Console.WriteLine(Describe(pit));
			Console.WriteLine("pause");
			pit.Paused.SendReport();
			var paused = pit.Game.IsPaused;
			var before = pit.Lanes.CarLanes.Select(l => l.GetComponent<CarTimerBehaviour>().TimerValue).ToList();
			Run(pit, 3f);
			var frozen = before.SequenceEqual(pit.Lanes.CarLanes.Select(l => l.GetComponent<CarTimerBehaviour>().TimerValue));
			Console.WriteLine("paused: {0}, the timers stood still: {1}, menu on: {2}", paused, frozen, pit.MenuAnimator.GetBool("on"));
			pit.Game.Pause(false);
			pit.UnPaused.SendReport();
			var over = false;
			pit.Game.GameFinished += (s, e) => over = true;
			Run(pit, 60f, () => over);
			Console.WriteLine("menu on: {0}", pit.MenuAnimator.GetBool("on"));
			Console.WriteLine("new game");
			pit.NewGame.onClick.Invoke();
			Console.WriteLine(Describe(pit));
			return paused && frozen && over && pit.Lanes.CarLanes.All(l => l.Vacant) ? 0 : 1;
		}

		/// <summary>A tap on an icon of the tray: the finger goes down and up.</summary>
		public static void Tap(TappableRepairIconBehaviour icon)
		{
			icon.OnPointerDown(null);
			icon.OnPointerUp(null);
		}

		/// <summary>Waits for an icon of the kind in the tray and taps it, then the lane.</summary>
		public static bool Repair(PitScene pit, CarLaneBehaviour lane, RepairType kind)
		{
			Func<TappableRepairIconBehaviour> find = () => pit.Tray.SpawnedRepairIcons.FirstOrDefault(i => i.RepairType == kind && !i.IsApplied);
			if (!Run(pit, 10f, () => find() != null))
				return false;
			Tap(find());
			lane.GetComponent<SendReportBehaviour>().SendReport();
			return true;
		}

		public static int RepairCar(string[] args)
		{
			var pit = Build(1);
			var lane = pit.Lanes.CarLanes[0];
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
			var stillSelected = Repeat(pit, needs[0]);
			Console.WriteLine("tap a {0} icon twice: selected {1}", needs[0], stillSelected);
			Repair(pit, lane, needs[0]);
			Console.WriteLine(Describe(pit));
			Console.WriteLine("a second {0} icon on the same car", needs[0]);
			Repair(pit, lane, needs[0]);
			Run(pit, 2f);
			Console.WriteLine(Describe(pit));
			foreach (var kind in needs.Skip(1))
				Repair(pit, lane, kind);
			Run(pit, 3f, () => outcome != "");
			Console.WriteLine("the car: " + outcome);
			return outcome == "repaired" && !stillSelected ? 0 : 1;
		}

		/// <summary>Taps an icon of the kind twice and tells whether it stays selected.</summary>
		private static bool Repeat(PitScene pit, RepairType kind)
		{
			Run(pit, 10f, () => pit.Tray.SpawnedRepairIcons.Any(i => i.RepairType == kind));
			var icon = pit.Tray.SpawnedRepairIcons.First(i => i.RepairType == kind);
			Tap(icon);
			Tap(icon);
			return icon.Selected;
		}
	}
}
