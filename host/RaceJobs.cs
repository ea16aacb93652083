using System;
using System.Collections.Generic;
using System.Linq;
using AssemblyCSharp;
using Cars.Driving;
using Cars.Driving.ManeuverDetectors;
using Cars.Game;
using Cars.Racing;
using Cars.Racing.RacingStrategy;
using Cars.Sensors.DataProviders;
using Cars.SMConditions;
using Cars.ToyAdapter;
using Cars.UI;
using Cars.UI.DriveScene;
using ModulePresentationV2;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneBuilder;

namespace Host
{
	/// <summary>Racing virtual opponents with the car (Cars.Racing, Cars.Game).</summary>
	public static class RaceJobs
	{
		public static IEnumerable<Job> All
		{
			get
			{
				yield return new Job("race", "race two virtual opponents: start, pause, boost, finish", Race);
				yield return new Job("racedisplay", "the race's progress strip, overtaking calls and sounds", RaceDisplay);
				yield return new Job("pitstop", "a pit stop after collisions, then the race goes on", PitStop);
				yield return new Job("gamecontrol", "start, pause, resume and quit a game from reports", GameControl);
			}
		}

		/// <summary>The race screen: the race manager with the car's speed and maneuvers, the pit-stop
		/// popup, the reports of the game's steps, and a track with a standard and a fast-finish
		/// opponent.</summary>
		public sealed class RaceScene
		{
			public LMQToyAdapterContainerBehaviour Car;
			public GameObject Root;
			public RaceManagerBehaviour Race;
			public TrackDataScriptableObject Track;
			public BoostSpeedScaleOnHoldBehaviour Boost;
			public List<string> Steps = new List<string>();
		}

		public static RaceScene BuildRace(int collisionsForPit = 0)
		{
			var scene = new RaceScene();
			// Every new scene starts the car at 0, because DriveOn keeps adding to this value
			// across calls.
			_carY = 0f;
			DrivingControllerContainerBehaviour driving = DriveJobs.DriveScene(out scene.Car);
			var go = scene.Root = Inactive("RaceScreen");
			Add<DriveSceneDataBehaviour>(go);
			var sceneData = Add<DriveSceneDataContainerBehaviour>(go);
			var speed = Add<SpeedDataProviderBehaviour>(go);
			scene.Boost = Add<BoostSpeedScaleOnHoldBehaviour>(go, "_drivingController", driving, "_boostSpeedScale", 1.2f);
			var boost = Add<BoostManeuverDetectorBehaviour>(go, "_maneuverType", ManeuverType.Boost, "_boostOnHold", scene.Boost, "_locatorDataProvider", speed);
			var collision = Add<CollisionManeuverDetectorBehaviour>(go, "_maneuverType", ManeuverType.Collision, "_toyContainer", scene.Car);
			var pitPopup = EngineLoop.Prefab("PitStopPopup");
			Add<ModuleBehaviour>(pitPopup);
			var pitFactory = Add<ModuleFactoryBehaviour>(go, "_viewPrefab", pitPopup.GetComponent<ModuleBehaviour>());
			var race = scene.Race = Add<RaceManagerBehaviour>(go, "_driveSceneData", sceneData, "_speedDataProvider", speed, "_pitStopModuleFactory", pitFactory,
				"_timeBetweenPitNotifications", 5f, "_collisionDetector", collision, "_maneuverDetectors", new AbstractManeuverDetectorBehaviour[] { boost }, "_pauseTitleText", Add<Text>(go));
			foreach (var step in new AbstractMonitorBehaviour[] { Add<ReportOnGameStarted>(go, "_game", race), Add<ReportOnGamePaused>(go, "_game", race),
				Add<ReportOnGameUnPaused>(go, "_game", race), Add<ReportOnGameQuit>(go, "_game", race), Add<ReportOnGameFinished>(go, "_game", race) })
			{
				// The type name is taken once per step. The Steps order it produces is what Race
				// and GameControl compare against.
				var name = step.GetType().Name;
				step.Reported += (s, e) => { scene.Steps.Add(name); ConnectionJobs.Print(name + " at " + Time.time.ToString("F1") + " s"); };
			}
			race.PlayerWins += (s, e) => ConnectionJobs.Print("the player wins");
			race.OpponentWins += (s, e) => ConnectionJobs.Print("an opponent wins");
			race.BonusManeuverExecuted += (s, e) => ConnectionJobs.Print("bonus maneuver: " + e.Type);
			race.PitStopRequired += (s, e) => ConnectionJobs.Print("pit stop required after " + race.PlayerCollisionCount + " collisions");
			var fastFinish = ScriptableObject.CreateInstance<FastFinishRacingStrategyDataScriptableObject>();
			Set(fastFinish, "_maxSpeedPoint", 0.8f);
			Set(fastFinish, "_reducedMaxSpeedPercentage", 0.5f);
			var track = scene.Track = ScriptableObject.CreateInstance<TrackDataScriptableObject>();
			Set(track, "_trackName", "Track/Thomasville");
			Set(track, "_trackLength", 1000f);
			Set(track, "_numberOfCollisionsForPit", collisionsForPit);
			Set(track, "_maneuverData", new[] { Maneuver(ManeuverType.Boost) });
			// Each opponent gets its maximum speed and acceleration, then a strategy. The second
			// one uses the fast-finish strategy set up above.
			Set(track, "_opponentData", new[] { Opponent(20f, 5f, ScriptableObject.CreateInstance<StandardRacingStrategyDataScriptableObject>()), Opponent(30f, 10f, fastFinish) });
			Set(track, "_maneuverSpeedMultiplier", 2f);
			Set(track, "_maneuverBoostTime", 1f);
			Set(track, "_playMusicEventName", "Play_Music");
			Set(track, "_stopMusicEventName", "Stop_Music");
			Set(track, "_pauseMusicEventName", "Pause_Music");
			return scene;
		}

		private static ManeuverData Maneuver(ManeuverType type)
		{
			var data = new ManeuverData();
			// Set finds fields by their string names, so each name must match the field exactly as
			// spelt.
			Set(data, "_manueverType", type);
			return data;
		}

		private static OpponentRaceData Opponent(float maxSpeed, float acceleration, AbstractRacingStrategyDataScriptableObject strategy)
		{
			var data = new OpponentRaceData();
			Set(data, "_maxSpeed", maxSpeed);
			Set(data, "_accelerationRate", acceleration);
			Set(data, "_racingStrategyData", strategy);
			return data;
		}

		/// <summary>Where the car is along the track; a new race scene puts it back at the start.</summary>
		private static float _carY;

		/// <summary>The car drives on down the track: one locator reading a frame, moving step units.</summary>
		public static void DriveOn(float seconds, float step)
		{
			// Each streamed reading adds step to _carY before formatting it, so the car's distance
			// is step times the number of readings. The invariant culture keeps the decimal point
			// a point.
			DriveJobs.Stream(seconds, t => string.Format(System.Globalization.CultureInfo.InvariantCulture, "loc=0,{0};vel=0,0.5;", _carY += step));
		}

		public static string Positions(RaceManagerBehaviour race)
		{
			return string.Join(", ", race.Racers.Select(r => (r is Cars.Racing.Racer.PlayerRacer ? "player " : "opponent ") + r.TrackPosition.ToString("F0")));
		}

		public static int Race(string[] args)
		{
			var scene = BuildRace();
			scene.Root.SetActive(true);
			// One frame lets the components start before the track is given to the race.
			EngineLoop.Frame();
			scene.Race.SetTrackData(scene.Track);
			Console.WriteLine("pause pressed before the start, then the race starts");
			// Pause is pressed before StartGame. The job passes only if opponents still move
			// afterwards, so this pause must not hold the race that starts next.
			scene.Race.Pause(true);
			scene.Race.StartGame();
			Console.WriteLine("the car drives for 3 s");
			DriveOn(3f, 0.06f);
			Console.WriteLine("  " + Positions(scene.Race));
			// Measured now, before the pause, so a pause that froze the opponents cannot hide
			// whether they moved at the start.
			var opponentsMoved = scene.Race.Racers.Where(r => !(r is Cars.Racing.Racer.PlayerRacer)).All(r => r.TrackPosition > 0f);
			Console.WriteLine("paused for 2 s");
			scene.Race.Pause(true);
			EngineLoop.RunFor(2f);
			Console.WriteLine("  " + Positions(scene.Race));
			scene.Race.Pause(false);
			Console.WriteLine("boost held while driving");
			scene.Boost.OnPointerDown(DriveJobs.Touch(0f, 0f));
			DriveOn(0.5f, 0.06f);
			scene.Boost.OnPointerUp(DriveJobs.Touch(0f, 0f));
			Console.WriteLine("driving on until someone finishes");
			// Capped at 60 one-second drives, so a race that never finishes fails the job instead
			// of hanging it.
			for (var i = 0; i < 60 && scene.Race.IsRacing; i++)
				DriveOn(1f, 0.06f);
			Console.WriteLine("  " + Positions(scene.Race));
			// Steps.Last() throws on an empty list, so at least one report must have come in.
			// Passing needs the finish report to be last.
			return opponentsMoved && scene.Race.WinningRacer != null && scene.Steps.Last() == "ReportOnGameFinished" ? 0 : 1;
		}

		public static int RaceDisplay(string[] args)
		{
			var scene = BuildRace();
			var go = scene.Root;
			var strip = Inactive("ProgressStrip", go);
			var start = DriveJobs.Widget("Start", 0f, 0f, 10f);
			var finish = DriveJobs.Widget("Finish", 500f, 0f, 10f);
			start.transform.SetParent(strip.transform, false);
			finish.transform.SetParent(strip.transform, false);
			var player = Add<Image>(DriveJobs.Widget("PlayerIcon", 0f, 0f, 10f));
			player.transform.SetParent(strip.transform, false);
			var opponents = new[] { Add<Image>(DriveJobs.Widget("Opponent1", 0f, 0f, 10f)), Add<Image>(DriveJobs.Widget("Opponent2", 0f, 0f, 10f)) };
			foreach (var o in opponents)
				o.transform.SetParent(strip.transform, false);
			var progress = Add<Slider>(strip);
			Add<RacingLEDBehaviour>(strip, "_raceManager", scene.Race, "_playerCarImage", player, "_opponentImages", opponents, "_progressSlider", progress,
				"_startPointTransform", start.transform, "_finishPointTransform", finish.transform);
			var calls = Add<RacingNotificationsBehaviour>(go, "_raceManager", scene.Race, "_distanceToTriggerOverTake", 30f);
			foreach (var name in new[] { "OpponentOvertakingPlayer", "PlayerOvertakingOpponent", "OpponentPassingPlayer", "PlayerPassingOpponent", "PlayerTakesTheLead" })
			{
				var n = name;
				// The events are found by name through reflection. A renamed event makes GetEvent
				// return null and fails here at run time, not at build.
				typeof(RacingNotificationsBehaviour).GetEvent(name).AddEventHandler(calls, new EventHandler<EventArgs>((s, e) => ConnectionJobs.Print(n)));
			}
			Add<RacingAudioManager>(go, "_raceManager", scene.Race, "_ambientCrowdAudio", Add<AkAmbient>(Inactive("Crowd", go), "eventID", 2101),
				"_crowdCheerAudio", Add<AkAmbient>(Inactive("Cheer", go), "eventID", 2102), "_stopCrowdCheerAudio", Add<AkAmbient>(Inactive("StopCheer", go), "eventID", 2103));
			var lead = Add<EventHandlerWrapperBehaviour>(Inactive("LeadCall", go), "_targetObject", go, "_targetType", new TypeReferences.ClassTypeReference(typeof(RacingNotificationsBehaviour)),
				"_eventName", "PlayerTakesTheLead", "_passthroughSender", false);
			Add<RandomSoundEventCollectionBehaviour>(go, "_raceManager", scene.Race, "_callbackEventPairs", Items(typeof(RandomSoundEventCollectionBehaviour), "WwiseCollectionEventCallbackPair",
				new object[] { "WwiseEvents", new AkEvent[] { Add<AkAmbient>(Inactive("Commentary", go), "eventID", 2201) }, "Callback", lead, "IsUnique", true }));
			go.SetActive(true);
			EngineLoop.Frame();
			scene.Race.SetTrackData(scene.Track);
			scene.Race.StartGame();
			// The count is taken after the start, so the check below looks only at sounds posted
			// during the drive.
			var posted = AkSoundEngine.Posted.Count;
			Console.WriteLine("the car drives fast enough to take the lead");
			// A step of 1.5 per reading is far above the 0.06 used elsewhere, so the car overtakes
			// both opponents and takes the lead.
			DriveOn(8f, 1.5f);
			Console.WriteLine("  {0}; strip: progress {1:F2}, player icon at {2}", Positions(scene.Race), progress.value, player.transform.localPosition);
			scene.Race.Pause(true);
			scene.Race.Pause(false);
			// Posted entries begin with the event ID, which is why the commentary is matched by
			// prefix.
			return AkSoundEngine.Posted.Skip(posted).Any(p => p.StartsWith("2201")) && progress.value > 0f ? 0 : 1;
		}

		public static int PitStop(string[] args)
		{
			// Two collisions call for a pit stop.
			var scene = BuildRace(2);
			Add<ReportOnPitStopRequired>(scene.Root, "_raceManager", scene.Race).Reported += (s, e) =>
			{
				ConnectionJobs.Print("the pit crew is called");
				// The pit stop is started from the report's handler, so nothing else has to start
				// it.
				scene.Race.StartPitStop();
			};
			scene.Root.SetActive(true);
			EngineLoop.Frame();
			scene.Race.SetTrackData(scene.Track);
			scene.Race.StartGame();
			DriveOn(1f, 0.5f);
			Console.WriteLine("two bumps");
			CoreStub.Push("collision");
			DriveOn(0.5f, 0.5f);
			CoreStub.Push("collision");
			DriveOn(0.5f, 0.5f);
			Console.WriteLine("in the pit: {0}, {1}", scene.Race.InPit, Positions(scene.Race));
			Console.WriteLine("the pit stop is over");
			// Dismissing the popup as Clicked ends the pit stop. The check below then expects the
			// collision count back at 0.
			UnityEngine.Object.FindObjectOfType<ModuleBehaviour>().Dismiss((int)ConditionsV2.ConditionResolution.Clicked);
			DriveOn(1f, 0.5f);
			Console.WriteLine("in the pit: {0}, collisions {1}, {2}", scene.Race.InPit, scene.Race.PlayerCollisionCount, Positions(scene.Race));
			return !scene.Race.InPit && scene.Race.PlayerCollisionCount == 0 ? 0 : 1;
		}

		public static int GameControl(string[] args)
		{
			var scene = BuildRace();
			var go = scene.Root;
			var startButton = Add<SendReportBehaviour>(go);
			var pauseButton = Add<SendReportBehaviour>(go);
			var resumeButton = Add<SendReportBehaviour>(go);
			var quitButton = Add<SendReportBehaviour>(go);
			Add<StartGameOnReported>(go, "_monitors", new AbstractMonitorBehaviour[] { startButton }, "_game", scene.Race);
			Add<SetGamePauseOnReported>(go, "_monitors", new AbstractMonitorBehaviour[] { pauseButton }, "_game", scene.Race, "_pause", true);
			// Resume waits 1 s. Pause and resume sent together therefore leave the race paused at
			// 0.5 s and running again after 1.5 s.
			Add<SetGamePauseOnReported>(go, "_monitors", new AbstractMonitorBehaviour[] { resumeButton }, "_game", scene.Race, "_pause", false, "_delayPause", 1f);
			// The quit button feeds both the restart and the quit handler, and also hides the race
			// screen.
			Add<RestartGameOnReported>(go, "_monitors", new AbstractMonitorBehaviour[] { quitButton }, "_game", scene.Race);
			Add<QuitGameOnReported>(go, "_monitors", new AbstractMonitorBehaviour[] { quitButton }, "_game", scene.Race);
			// This listener sits on its own "Menu" object, outside the race screen it switches
			// off. It is turned on here because "Menu" stays out of go.
			Add<SetGameObjectActiveOnReportedBehaviour>(Inactive("Menu"), "_monitor", quitButton, "_object", go, "_active", false).gameObject.SetActive(true);
			go.SetActive(true);
			EngineLoop.Frame();
			scene.Race.SetTrackData(scene.Track);
			Console.WriteLine("start pressed");
			startButton.SendReport();
			DriveOn(1f, 0.5f);
			Console.WriteLine("pause pressed, then resume (a second later)");
			pauseButton.SendReport();
			resumeButton.SendReport();
			EngineLoop.RunFor(0.5f);
			Console.WriteLine("  paused half a second later: " + scene.Race.IsPaused);
			EngineLoop.RunFor(1f);
			Console.WriteLine("quit pressed");
			quitButton.SendReport();
			EngineLoop.Frame();
			Console.WriteLine("  the race screen closed, racing: " + scene.Race.IsRacing);
			// The exact order of reports is required, and there is no finish report because the
			// game was quit.
			return string.Join(",", scene.Steps) == "ReportOnGameStarted,ReportOnGamePaused,ReportOnGameUnPaused,ReportOnGameQuit" && !scene.Race.IsRacing ? 0 : 1;
		}
	}
}
