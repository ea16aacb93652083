/*
 * Registers two jobs that build achievement scenes from engine components and check the results
 * through PlayerPrefsAdapter progress values, where 1 means earned. Browse resets the engine loop,
 * loads a localization sheet and seeds three progress values. It then builds the achievements
 * screen on each scene load, taps entries, scrolls, and reloads in the trophy view, returning 0
 * only when the panel text, the scroll and the visible list match what it expects. Earn does not
 * reset anything and reads whatever progress earlier runs saved. It wires each achievement
 * behaviour to a drive scene, studio scripts, a saved script, a pit stop game, a race and a
 * reporter, runs each one through EngineLoop, and compares the saved progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AssemblyCSharp;
using Cars.AchievementRefactor;
using Cars.Achievements;
using Cars.Driving.ManeuverDetectors;
using Cars.PitStopPanic;
using Cars.Studio;
using Cars.UI.DriveScene;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ValneRen;
using static Host.SceneBuilder;

namespace Host
{
	/// <summary>Achievements and trophies (Cars.Achievements, Cars.AchievementRefactor): the lists,
	/// their details, the two views, and what earns them.</summary>
	public static class AchievementJobs
	{
		/// <summary>
		/// Each enumeration creates new Job objects, each pairing a job name and description with
		/// its entry method.
		/// </summary>
		public static IEnumerable<Job> All
		{
			get
			{
				yield return new Job("achievements", "browse achievements and trophies, read an entry's details, scroll, switch views", Browse);
				yield return new Job("earnachievements", "earn achievements: drive time, studio plays and a repeat, a bump during a saved script, pit repairs, a race, reports", Earn);
			}
		}

		/// <summary>
		/// The localization sheet as CSV, with a header row followed by key,Text,,English rows. The
		/// check at the end of Browse compares against the Road trip and Drive for an hour texts
		/// from these rows.
		/// </summary>
		private const string Terms = "Key,Type,Desc,English [en]\nach_drive,Text,,Road trip\nach_drive_desc,Text,,Drive for an hour\n" +
			"ach_studio,Text,,Director\nach_studio_desc,Text,,Play ten scripts\nach_race,Text,,Champion\nach_race_desc,Text,,Win a race\n";

		/// <summary>The achievements asset: two achievements and a trophy, with blank images.</summary>
		public static AchievementsScriptableObject Data()
		{
			// Uses Activator.CreateInstance with nonPublic true, so a non-public constructor also
			// works, then sets private fields by name. The description key is the name key plus
			// "_desc", so "ach_drive" pairs with the "ach_drive_desc" row in Terms.
			Func<string, string, bool, AchievementData> entry = (key, loc, trophy) =>
			{
				var data = (AchievementData)Activator.CreateInstance(typeof(AchievementData), true);
				Set(data, "_key", key);
				Set(data, "_nameLocalizationKey", loc);
				Set(data, "_descLocalizationKey", loc + "_desc");
				Set(data, "_image", new Sprite());
				Set(data, "_shadowImage", new Sprite());
				Set(data, "_isTrophy", trophy);
				return data;
			};
			// The order is DriveTime, StudioPlays, then the RaceWin trophy. Browse's taps index
			// the entries by position.
			return Asset<AchievementsScriptableObject>("_achievementData", new[] { entry("DriveTime", "ach_drive", false), entry("StudioPlays", "ach_studio", false),
				entry("RaceWin", "ach_race", true) });
		}

		/// <summary>A list of entries as the achievements scene holds it, with its info panel.</summary>
		public static AchievementListBehaviour List(GameObject parent, AchievementsScriptableObject data, bool trophies)
		{
			var prefab = EngineLoop.Prefab(trophies ? "Trophy" : "Achievement");
			// Each name is followed by its value. Both entry kinds share these pairs, and each
			// kind then adds its own.
			var fields = new List<object> { "_rectTransform", prefab.AddComponent<RectTransform>(), "_image", Add<Image>(Inactive("Image", prefab)),
				"_shadowImage", Add<Image>(Inactive("Shadow", prefab)), "_animator", Add<Animator>(prefab) };
			// Trophy entries get a title text. Achievement entries get a fill image, a percentage
			// text and a slider.
			if (trophies)
				Add<ClickableTrophyBehaviour>(prefab, fields.Concat(new object[] { "_titleText", Add<Text>(Inactive("Title", prefab)) }).ToArray());
			else
				Add<ClickableAchievementBehaviour>(prefab, fields.Concat(new object[] { "_fillImage", Add<Image>(Inactive("Fill", prefab)),
					"_percentageText", Add<Text>(Inactive("Percent", prefab)), "_fillSlider", Add<Slider>(Inactive("Slider", prefab)) }).ToArray());
			var go = Inactive(trophies ? "Trophies" : "Achievements", parent);
			// The child names Header and Description matter, because Info finds the panel texts by
			// those names.
			return Add<AchievementListBehaviour>(go, "_data", data, "_contentTransform", Inactive("Content", go).AddComponent<RectTransform>(),
				"_achievementPrefab", prefab.GetComponent<AbstractClickableAchievementBehaviour>(), "_scrollRect", Add<ScrollRect>(go), "_infoAnimator", Add<Animator>(go),
				"_infoHeader", Add<Text>(Inactive("Header", go)), "_infoDescription", Add<Text>(Inactive("Description", go)), "_isTrophyDisplay", trophies);
		}

		/// <summary>
		/// Reads the info animator's "on" bool. When it is set, joins the Header and Description
		/// texts with " - ", which is how Browse's expected "Road trip - Drive for an hour" is
		/// formed.
		/// </summary>
		private static string Info(AchievementListBehaviour list)
		{
			var texts = list.GetComponentsInChildren<Text>().Where(t => t.name == "Header" || t.name == "Description").Select(t => t.text);
			return (list.GetComponent<Animator>().GetBool("on") ? "details shown: " + string.Join(" - ", texts) : "details hidden");
		}

		/// <summary>
		/// Lists each entry's key, adds " earned" if it is earned, and for achievement entries adds
		/// the progress as a whole percent (0.3 prints as 30). It then adds " (selected)" from the
		/// entry animator's "Selected" bool.
		/// </summary>
		private static string Entries(AchievementListBehaviour list)
		{
			return string.Join(", ", list.GetComponentsInChildren<AbstractClickableAchievementBehaviour>().Select(e =>
			{
				var text = e.AchievementKey + (e.Earned ? " earned" : "");
				var achievement = e as ClickableAchievementBehaviour;
				if (achievement != null)
					text += string.Format(" {0:P0}", achievement.Percentage);
				return text + (e.GetComponent<Animator>().GetBool("Selected") ? " (selected)" : "");
			}));
		}

		public static int Browse(string[] args)
		{
			EngineLoop.Reset();
			DataJobs.LoadSheet(SdkServiceJobs.WriteFile("Achievements.txt", Terms));
			// DriveTime is fully earned, StudioPlays is at 30 percent, and the RaceWin trophy has
			// no progress.
			PlayerPrefsAdapter.SetFloat("DriveTime", 1f);
			PlayerPrefsAdapter.SetFloat("StudioPlays", 0.3f);
			PlayerPrefsAdapter.SetFloat("RaceWin", 0f);
			var data = Data();
			var menu = Inactive("Menu");
			var views = Add<AchievementMonitorContainer>(menu);
			menu.SetActive(true);
			// The builder runs on each LoadScene, so every load builds a fresh screen holding both
			// lists. Each ActivateFromAchievementViewBehaviour switches on only the list that
			// matches its view mode. The final check expects the mode chosen on the menu's
			// container before a load to decide which list is shown.
			SceneManager.RegisterBuilder("Achievements", () =>
			{
				var root = Inactive("AchievementsScreen");
				var achievements = List(root, data, false);
				var trophies = List(root, data, true);
				achievements.gameObject.SetActive(false);
				trophies.gameObject.SetActive(false);
				var monitor = Add<AchievementMonitorContainer>(root);
				Add<ActivateFromAchievementViewBehaviour>(root, "_monitor", monitor, "_viewMode", AchievementViewMode.Achievements, "_gameObjects", new[] { achievements.gameObject });
				Add<ActivateFromAchievementViewBehaviour>(root, "_monitor", monitor, "_viewMode", AchievementViewMode.Trophies, "_gameObjects", new[] { trophies.gameObject });
				// With _onlyEarned set, only taps on earned entries are meant to print the
				// message.
				var earnedClicks = Add<ReportOnAchievementClickedBehaviour>(root, "_achievementList", achievements, "_onlyEarned", true);
				earnedClicks.Reported += (s, e) => ConnectionJobs.Print("an earned achievement was tapped");
				root.SetActive(true);
			});
			Console.WriteLine("the achievements view");
			views.ActivateAchievementViewMode();
			SceneManager.LoadScene("Achievements");
			EngineLoop.Frames(2);
			// In the achievements view this is expected to be the achievements list, since the
			// trophy list stays inactive.
			var list = UnityEngine.Object.FindObjectOfType<AchievementListBehaviour>();
			ConnectionJobs.Print(list.name + ": " + Entries(list));
			var entries = list.GetComponentsInChildren<AbstractClickableAchievementBehaviour>();
			var pointer = new PointerEventData();
			// Taps the partly earned StudioPlays entry first and DriveTime second, so the panel
			// must end on DriveTime's text for tappedInfo to match.
			foreach (var tapped in new[] { entries[1], entries[0] })
			{
				Console.WriteLine("tap " + tapped.AchievementKey);
				// A pointer down followed by a pointer up on the same entry counts as the tap.
				tapped.OnPointerDown(pointer);
				tapped.OnPointerUp(pointer);
				ConnectionJobs.Print(Info(list) + "; " + Entries(list));
			}
			var tappedInfo = Info(list);
			Console.WriteLine("scroll the list");
			var scroll = list.GetComponent<ScrollRect>();
			scroll.OnBeginDrag(pointer);
			// A drag of 40 units upward. The check expects any scroll to hide the details panel
			// again.
			scroll.OnDrag(new PointerEventData() { delta = new Vector2(0f, 40f) });
			scroll.OnEndDrag(pointer);
			var scrolled = Info(list);
			ConnectionJobs.Print(scrolled);
			Console.WriteLine("the trophies view");
			views.ActivateTrophyViewMode();
			SceneManager.LoadScene("Achievements");
			EngineLoop.Frames(2);
			// Only lists active in the hierarchy are counted. The check expects exactly one, named
			// Trophies.
			var shown = UnityEngine.Object.FindObjectsOfType<AchievementListBehaviour>().Where(l => l.gameObject.activeInHierarchy).ToList();
			foreach (var trophies in shown)
				ConnectionJobs.Print(trophies.name + ": " + Entries(trophies));
			// Returns 0 when all three expectations hold and 1 otherwise.
			return tappedInfo == "details shown: Road trip - Drive for an hour" && scrolled == "details hidden" && shown.Count == 1 && shown[0].name == "Trophies" ? 0 : 1;
		}
	
		/// <summary>
		/// The progress keys that Progress prints and Earn checks. The combo achievement keys are
		/// handled separately.
		/// </summary>
		private static readonly string[] Keys = { "DriveTime", "StudioPlays", "StudioRepeat", "BumpDuringScript", "PitRepairs", "PitFast", "RaceCount", "RaceWin", "Honks" };

		private static string Progress()
		{
			return string.Join(", ", Keys.Select(k => string.Format("{0} {1:P0}", k, PlayerPrefsAdapter.GetFloat(k))));
		}

		public static int Earn(string[] args)
		{
			Console.WriteLine("saved before: " + Progress());
			// RaceCount needs two races, so a single race adds 0.5. The final check therefore
			// compares against min(racesBefore + 0.5, 1): 0 becomes 0.5, 0.5 becomes 1, and 1
			// stays at 1.
			var racesBefore = PlayerPrefsAdapter.GetFloat("RaceCount");
			Console.WriteLine("drive for 2 s, twice, towards 3 s");
			Cars.ToyAdapter.LMQToyAdapterContainerBehaviour car;
			var driving = DriveJobs.DriveScene(out car);
			var go = Inactive("Achievements");
			// A 3 s target against two 2 s drives. The first drive reaches about two thirds, and
			// the second passes the target.
			Add<DriveTimeAchievementBehaviour>(go, "_drivingController", driving, "_requirements",
				new List<DriveTimeAchievementRequirement> { new DriveTimeAchievementRequirement { AchievementKey = "DriveTime", TargetInSeconds = 3f } });
			go.SetActive(true);
			EngineLoop.Frame();
			for (var i = 0; i < 2; i++)
			{
				driving.Drive(new Vector2(0f, 1f));
				EngineLoop.RunFor(2f);
				// Stops the car and runs a frame after each drive before the progress is printed.
				driving.Drive(Vector2.zero);
				EngineLoop.Frame();
				ConnectionJobs.Print(string.Format("DriveTime {0:P0}", PlayerPrefsAdapter.GetFloat("DriveTime")));
			}
			Console.WriteLine("play a studio script twice");
			StudioJobs.Studio studio;
			Cars.Animation.LMQToyAnimationControllerContainerBehaviour controller;
			var script = StudioJobs.BuildScript(out studio, out controller, out car);
			var blackboard = new NodeCanvas.Framework.Blackboard();
			// The player runs scripts from the studio's draggables on the car, and names
			// "Finished" as the blackboard bool that marks the end of a script.
			var player = Add<BundleIDSequencePlayerBehaviour>(studio.Root, "_animationController", controller, "_contentPopulators", new List<CategoryContentPopulatorBehaviour> { studio.Populator },
				"_draggablesContainer", script, "_lmqToyAdapterContainer", car, "_contentRect", script.GetComponent<RectTransform>(), "_canvas", studio.Root.GetComponent<Canvas>(),
				"_blackboard", blackboard, "_scriptFinishedBoolName", "Finished");
			// StudioPlays needs two plays, so two runs give 50 percent and then 100. StudioRepeat
			// has a target of 1 with IsRepeatRequirement set, and the check expects it to be
			// earned by the second run of the same Cheer, Super script.
			Add<ActingStudioScriptPlayCountAchievementBehaviour>(studio.Root, "_sequencePlayer", player, "_requirements", new List<ScriptPlayCountRequirement>
				{ new ScriptPlayCountRequirement { AchievementKey = "StudioPlays", Target = 2 }, new ScriptPlayCountRequirement { AchievementKey = "StudioRepeat", Target = 1, IsRepeatRequirement = true } });
			studio.Root.SetActive(true);
			EngineLoop.Frames(2);
			StudioJobs.Fill(studio, "Cheer", "Super");
			for (var i = 0; i < 2; i++)
			{
				StudioJobs.RunScript(player, blackboard);
				ConnectionJobs.Print(string.Format("StudioPlays {0:P0}, StudioRepeat {1:P0}", PlayerPrefsAdapter.GetFloat("StudioPlays"), PlayerPrefsAdapter.GetFloat("StudioRepeat")));
			}
			Console.WriteLine("the car is bumped while a saved script plays");
			var panel = StudioJobs.BuildSlots();
			StudioJobs.Fill(panel.Studio, "Cheer", "Super");
			// Saves the filled script and then picks slot 0, so that SavedScripts has a script to
			// play.
			panel.Save.SendReport();
			panel.Slots[0].SendReport();
			List<Toggle> toggles;
			var saved = StudioJobs.SavedScripts(out toggles, out car);
			var bump = Add<CollisionManeuverDetectorBehaviour>(saved.gameObject, "_maneuverType", ManeuverType.Collision, "_toyContainer", car);
			Add<ManeuverDuringScriptPlaybackAchievementBehaviour>(saved.gameObject, "_achievementKey", "BumpDuringScript", "_maneuverDetector", bump, "_scriptPlayer", saved);
			saved.gameObject.SetActive(true);
			EngineLoop.Frame();
			// The first collision happens before any script is playing. Its printout shows the
			// value from before the script.
			CoreStub.Push("collision");
			EngineLoop.Frames(2);
			ConnectionJobs.Print(string.Format("before the script: BumpDuringScript {0:P0}", PlayerPrefsAdapter.GetFloat("BumpDuringScript")));
			CoreStub.Set("unknownbundle", "12");
			// Turning on the first toggle starts the saved script. The second collision then falls
			// during playback.
			toggles[0].isOn = true;
			EngineLoop.Frames(2);
			CoreStub.Push("collision");
			EngineLoop.Frames(2);
			ConnectionJobs.Print(string.Format("during the script: BumpDuringScript {0:P0}", PlayerPrefsAdapter.GetFloat("BumpDuringScript")));
			Console.WriteLine("repair a car in Pit Stop Panic");
			var pit = PitStopJobs.Build(1);
			var lane = pit.Lanes.CarLanes[0];
			var achievements = Inactive("PitAchievements");
			Add<PitStopPanicCarRepairCountAchievementBehaviour>(achievements, "_gameManager", pit.Game, "_carLanes", new[] { lane }, "_monitors",
				new List<CarRepairCountAchievementMonitor> { new CarRepairCountAchievementMonitor { AchievementKey = "PitRepairs", RepairRequirement = 1 } });
			Add<PitStopPanicCarRepairTimeAchievementBehaviour>(achievements, "_gameManager", pit.Game, "_carLanes", new[] { lane }, "_timeRequirements",
				new List<CarRepairTimeRequirement> { new CarRepairTimeRequirement { AchievementKey = "PitFast", TargetTime = 60f } });
			// Skips the first RepairType value and pairs every other kind with combo sizes 1 and
			// 2. A kind K gives the keys ComboK1 and ComboK2.
			var comboKeys = Enum.GetValues(typeof(RepairType)).Cast<RepairType>().Skip(1).SelectMany(kind => new[] { 1, 2 }.Select(size =>
			{
				var parameters = new PitStopComboAchievementParameters();
				Set(parameters, "_achievementKey", "Combo" + kind + size);
				Set(parameters, "_repairType", kind);
				Set(parameters, "_comboSize", size);
				return parameters;
			})).ToList();
			var comboNames = comboKeys.Select(k => k.AchievementKey).ToList();
			// Combos already earned in earlier runs are not expected to fire again, so they are
			// excluded from the comparison later.
			var combosBefore = comboNames.Where(k => PlayerPrefsAdapter.GetFloat(k) >= 1f).ToList();
			ConnectionJobs.Print("combo achievements earned before: " + string.Join(", ", combosBefore));
			var applied = new HashSet<string>();
			var comboEarned = new HashSet<string>();
			// Builds keys from the match's events using the same scheme, so applied combos can be
			// compared with earned ones.
			pit.Match.ComboApplied += (s, e) => applied.Add("Combo" + e.RepairType + e.ComboCount);
			Add<PitStopPanicComboAchievementBehaviour>(achievements, "_repairIconMatchBehaviour", pit.Match, "_comboParameters", comboKeys).AchievementEarned += (s, e) => comboEarned.Add(e.String);
			achievements.SetActive(true);
			pit.Easy.onClick.Invoke();
			pit.Countdown.SendReport();
			// Runs the game for up to 5 s, stopping once a car occupies the lane.
			PitStopJobs.Run(pit, 5f, () => !lane.Vacant);
			// ToList takes a copy of the icons first, because repairs change the set being
			// enumerated.
			foreach (var kind in lane.GetAllActiveIcons().Select(i => i.RepairType).ToList())
				PitStopJobs.Repair(pit, lane, kind);
			PitStopJobs.Run(pit, 3f);
			ConnectionJobs.Print(string.Format("PitRepairs {0:P0}, PitFast {1:P0}", PlayerPrefsAdapter.GetFloat("PitRepairs"), PlayerPrefsAdapter.GetFloat("PitFast")));
			ConnectionJobs.Print(string.Format("parts applied: {0}; combo achievements earned: {1}", string.Join(", ", applied), string.Join(", ", comboEarned)));
			// True when at least one applied combo is an achievement key and the earned set equals
			// exactly the applied keys that were not earned before.
			var combosRight = applied.Any(comboNames.Contains) && comboEarned.SetEquals(applied.Where(c => comboNames.Contains(c) && !combosBefore.Contains(c)));
			Console.WriteLine("race to the end, then the result screen");
			var race = RaceJobs.BuildRace();
			race.Root.SetActive(true);
			EngineLoop.Frame();
			race.Race.SetTrackData(race.Track);
			race.Race.StartGame();
			// Drives in steps for at most 80 iterations, stopping as soon as the race ends.
			for (var i = 0; i < 80 && race.Race.IsRacing; i++)
				RaceJobs.DriveOn(1f, 0.06f);
			var result = Inactive("RaceOver");
			// RaceCount counts any finished race. RaceWin needs a win on Track/Thomasville, but
			// the final check does not require it.
			Add<RaceCompleteAchievementBehaviour>(result, "_driveSceneData", Add<DriveSceneDataContainerBehaviour>(result), "_requirements", new List<RaceAchievementRequirement>
				{ new RaceAchievementRequirement { AchievementKey = "RaceCount", TargetValue = 2 }, new RaceAchievementRequirement { AchievementKey = "RaceWin", RaceNameKey = "Track/Thomasville", TargetValue = 1, MustWin = true } });
			result.SetActive(true);
			EngineLoop.Frame();
			ConnectionJobs.Print(string.Format("{0}; RaceCount {1:P0}, RaceWin {2:P0}", RaceJobs.Positions(race.Race), PlayerPrefsAdapter.GetFloat("RaceCount"), PlayerPrefsAdapter.GetFloat("RaceWin")));
			Console.WriteLine("honk three times");
			var honks = Inactive("Honks");
			var honk = Add<SendReportBehaviour>(honks);
			// The target is three reports, and the three honks below reach it. _persistent is set
			// on this behaviour.
			Add<ReporterCountAchievementBehaviour>(honks, "_monitor", honk, "_achievementKey", "Honks", "_targetCount", 3, "_persistent", true);
			honks.SetActive(true);
			for (var i = 0; i < 3; i++)
				honk.SendReport();
			Console.WriteLine("earned: " + Progress());
			var earned = Keys.Where(k => PlayerPrefsAdapter.GetFloat(k) >= 1f).ToList();
			// The combo keys and RaceWin are not among these required keys. RaceCount is checked
			// against the expected half step instead of being required as earned.
			return earned.Contains("DriveTime") && earned.Contains("StudioPlays") && earned.Contains("StudioRepeat") && earned.Contains("BumpDuringScript")
				&& earned.Contains("PitRepairs") && earned.Contains("PitFast") && earned.Contains("Honks") && combosRight && Math.Abs(PlayerPrefsAdapter.GetFloat("RaceCount") - Math.Min(racesBefore + 0.5f, 1f)) < 0.01f ? 0 : 1;
		}
	}
}
