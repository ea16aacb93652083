/*
 * Builds the acting studio's scene from its components and drives it as a user would. Reports
 * stand for taps, Drag moves a tile through Input.mousePosition, and EngineLoop frames let lists
 * and animations update. Build makes the category list and the tile prefab; ScriptList,
 * BuildScript, BuildSlots and SavedScripts add the script area, the car's animation controller,
 * the save panel and the drive screen's toggles. Roots stay inactive until a job has wired them.
 * Jobs judge the car by execanimationprofile texts counted from a CoreStub mark, and saved slots
 * outlive a rebuild through the persistent data path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AssemblyCSharp;
using Cars.Animation;
using Cars.AnimatorUtilities;
using Cars.Studio;
using Cars.UI.Draggable;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneBuilder;

namespace Host
{
	/// <summary>The acting studio (Cars.Studio, Cars.UI.Draggable): the car's animations as tiles by
	/// category.</summary>
	public static class StudioJobs
	{
		public static IEnumerable<Job> All
		{
			get
			{
				yield return new Job("studiopreview", "tap a tile to preview its animation on the car; other taps wait until it ends", Preview);
				yield return new Job("studiodrag", "build a script by dragging tiles into it, reorder it, drag a tile out, drop one nowhere", DragAndDrop);
				yield return new Job("studioplay", "play the built script on the car line by line, showing the playing line; stop it midway", PlayScript);
				yield return new Job("studioscripts", "save scripts in slots, asking before one is overwritten, and load one back after the app starts again", SaveAndLoad);
				yield return new Job("playsaved", "play a saved script on the car from its toggle, and stop one by switching it off", PlaySaved);
				yield return new Job("studiotutorial", "the studio's tutorial on its first opening, the help button, a saved setting on a report, the audio bank for a language", Tutorial);
				yield return new Job("studioblocks", "one tile dragged at a time, placed tiles, the script's count, the edit bar, a release report, a dragged tile gone when the app goes away", Blocks);
				yield return new Job("studiotiles", "browse the car's animations by category as tiles with their localized names", Tiles);
			}
		}

		/// <summary>The studio's parts a job plays with.</summary>
		public class Studio
		{
			public CategoryContentPopulatorBehaviour Populator;
			public DraggableObjectContainerListBehaviour Source;
			public Cars.Animation.AnimationManifestProviderBehaviour Provider;
			public GameObject Root;
			public CategoryDisplayManagerBehaviour Categories;
			public Animator CategoryAnimator;
			/// <summary>
			/// Pressed by a job to end a category refresh; the display manager takes it as its
			/// end-of-refresh report.
			/// </summary>
			public SendReportBehaviour RefreshEnded;
			/// <summary>
			/// The Happy and Sad toggles in that order, so index 1 switches to Sad.
			/// </summary>
			public List<Toggle> Toggles;
			public Text Title;
		}

		/// <summary>The animations' names in the app's language sheet.</summary>
		public static void LoadNames()
		{
			// Each row is key, type, description and English text; the Studio/ keys give the
			// category titles and the save panel texts that SaveAndLoad checks.
			DataJobs.LoadSheet(SdkServiceJobs.WriteFile("StudioSheet.txt", "Key,Type,Desc,English [en]\n" +
				"Giggle,Text,,Supercalifragilisticexpialidocious giggle\nCheer,Text,,Cheer\nSigh,Text,,A long sigh: the longest sigh anyone ever heard\nYawn,Text,,Yawn\n" +
				"Studio/Happy,Text,,Happy\nStudio/Sad,Text,,Sad\nStudio/Save,Text,,Save your script\nStudio/Load,Text,,Load a script\nStudio/Choose,Text,,Choose a slot\n"));
		}

		/// <summary>The tiles' list and the prefab a tile is made from, as the studio scene holds them.</summary>
		public static Studio Build(string firstCategory, bool newScene = true)
		{
			// Callers that made the animation controller and car first pass false, since
			// StartScene would reset the engine loop and simulated car they set up.
			if (newScene)
				SdkJobs.StartScene();
			AnimationJobs.WriteManifest();
			LoadNames();
			var studio = new Studio();
			// The root stays inactive until a job activates it, so every component is wired before
			// it starts.
			var root = studio.Root = Inactive("Studio");
			var canvas = Add<Canvas>(root);
			root.AddComponent<RectTransform>();
			var space = Inactive("DraggableSpace", root);
			space.AddComponent<RectTransform>();
			var content = Inactive("Content", root);
			var contentRect = content.AddComponent<RectTransform>();
			studio.Source = Add<DraggableObjectContainerListBehaviour>(content);
			// The tile refers to itself as the source of the copy that fills a dragged tile's place;
			// each tile made from it refers to that tile.
			var tile = TilePrefab("Tile");
			tile.GetComponent<DraggableAnimationEventBehaviour>().Prefab = tile.GetComponent<DraggableAnimationEventBehaviour>();
			studio.Provider = AnimationJobs.Provider(root, "Happy", "Sad", "Idle");
			studio.Populator = Add<CategoryContentPopulatorBehaviour>(root, "_manifestKey", firstCategory, "_draggableSourceContainer", studio.Source,
				"_draggableEventPrefab", tile.GetComponent<DraggableAnimationEventBehaviour>(), "_animationManifestProvider", studio.Provider, "_contentRect", contentRect,
				"_scrollRect", Add<ScrollRect>(root), "_canvas", canvas, "_draggableSpace", space);
			var animator = studio.CategoryAnimator = Add<Animator>(root);
			// The BeginRefresh state reports its enter and exit;
			// ReportOnAnimatorStateExitedBehaviour below turns its exit into the begin-refresh
			// report the display manager waits for.
			animator.AddBehaviour<ReportStateEnterAndExitStateMachineBehaviour>("BeginRefresh");
			var states = Add<AnimatorStateChangedReporterBehaviour>(root, "_animator", animator);
			studio.RefreshEnded = Add<SendReportBehaviour>(root);
			studio.Title = Add<Text>(Inactive("Title", root));
			var toggles = studio.Toggles = new[] { "Happy", "Sad" }.Select(c => Add<Toggle>(Inactive(c + "Toggle", root))).ToList();
			// Toggle 0 sends the manifest key Happy and toggle 1 sends Sad when turned on.
			var senders = toggles.Select((t, i) => Add<SendManifestKeyOnToggledOnBehaviour>(t.gameObject, "_manifestKey", i == 0 ? "Happy" : "Sad", "_toggle", t)).ToList();
			studio.Categories = Add<CategoryDisplayManagerBehaviour>(root, "_contentPopulator", studio.Populator, "_animator", animator, "_toggles", senders,
				"_beginRefreshExited", Add<ReportOnAnimatorStateExitedBehaviour>(root, "_animatorStateChangedReporter", states, "_stateName", "BeginRefresh"),
				"_endRefreshExited", studio.RefreshEnded, "_animationManifest", studio.Provider, "_titleField", studio.Title, "_categoryToggles", toggles,
				"_keyPairs", new List<CategoryKeyTitleKeyPair> { new CategoryKeyTitleKeyPair { _categopryLocalizationKey = "Studio/Happy", _categoryManifestKey = "Happy" },
					new CategoryKeyTitleKeyPair { _categopryLocalizationKey = "Studio/Sad", _categoryManifestKey = "Sad" } },
				"_currentManifestKey", firstCategory);
			return studio;
		}

		private static GameObject TilePrefab(string name)
		{
			var tile = EngineLoop.Prefab(name);
			var tileRect = tile.AddComponent<RectTransform>();
			// Every tile is 180 by 40 and can be dragged from the start.
			tileRect.sizeDelta = new Vector2(180f, 40f);
			Add<DraggableAnimationEventBehaviour>(tile, "_buttonTextField", Add<Text>(Inactive("Label", tile)), "_animator", Add<Animator>(tile), "_blackboard", new NodeCanvas.Framework.Blackboard(),
				"_buttonClickReport", Add<SendReportBehaviour>(tile), "_button", Add<Button>(tile), "_draggablePassthrough", Add<DraggablePassthroughBehaviour>(tile),
				"_rectTransform", tileRect, "_draggingAllowed", true);
			return tile;
		}

		public static string Tiles(Studio studio)
		{
			// Source tiles as bundle ID and label joined by " | ", e.g. "id label | id label" for
			// two tiles.
			return string.Join(" | ", studio.Source.DraggableObjects.Cast<DraggableAnimationEventBehaviour>().Select(t => t.BundleID + " " + t.GetComponentInChildren<Text>().text));
		}

		/// <summary>
		/// Shows the Happy tiles, switches to Sad and plays the refresh by hand: BeginRefresh then
		/// Refreshing leaves the first state, and RefreshEnded ends it. Passes when Happy had two
		/// tiles, the title reads Sad, the Sad list ends with a label cut to "...", and every
		/// toggle is usable again.
		/// </summary>
		public static int Tiles(string[] args)
		{
			var studio = Build("Happy");
			var root = studio.Root;
			var animator = studio.CategoryAnimator;
			var toggles = studio.Toggles;
			var title = studio.Title;
			var refreshEnded = studio.RefreshEnded;
			root.SetActive(true);
			EngineLoop.Frames(2);
			Console.WriteLine("Happy: " + Tiles(studio));
			var happyTiles = studio.Source.DraggableObjects.Count;
			Console.WriteLine("the Sad toggle");
			toggles[1].isOn = true;
			Console.WriteLine("  toggles usable while the list refreshes: " + toggles.Any(t => t.interactable));
			animator.Play("BeginRefresh");
			animator.Play("Refreshing");
			refreshEnded.SendReport();
			EngineLoop.Frames(2);
			Console.WriteLine("{0}: {1}; toggles usable again: {2}", title.text, Tiles(studio), toggles.All(t => t.interactable));
			return happyTiles == 2 && title.text == "Sad" && Tiles(studio).EndsWith("...") && toggles.All(t => t.interactable) ? 0 : 1;
		}
	
		/// <summary>
		/// Taps one tile and at once a second, then taps the second again after three frames.
		/// Passes when the first tile was playing and not draggable right after its tap, exactly
		/// two execanimationprofile texts went out, carrying the first then the second tile's
		/// bundle ID, and the first tile is draggable again.
		/// </summary>
		public static int Preview(string[] args)
		{
			Cars.ToyAdapter.LMQToyAdapterContainerBehaviour car;
			var controller = AnimationJobs.Controller(out car);
			var studio = Build("Happy", false);
			var root = studio.Root;
			var script = Inactive("Script", root);
			var scriptList = Add<DraggableObjectContainerReorderableListBehaviour>(script, "_maxObjectCount", 8, "_layout", ContentLayout.Vertical,
				"_contentRect", script.AddComponent<RectTransform>(), "_droppableRectArea", script.GetComponent<RectTransform>(), "_canvas", root.GetComponent<Canvas>(),
				"_contentContainer", studio.Source);
			var blackboard = new NodeCanvas.Framework.Blackboard();
			// The preview reads and sets this flag through the name "Playing" given below.
			blackboard.SetValue("Playing", false);
			var preview = Add<ClickToPreviewAnimationBehaviour>(root, "_animationController", controller, "_categoryPopulator", studio.Populator,
				"_backfiller", Add<ContainerDraggableBackfillBehaviour>(root, "_draggableContentContainer", studio.Source), "_categoryDisplay", studio.Categories,
				"_sourceContainer", studio.Source, "_scriptContainer", scriptList, "_toyAdapter", car, "_blackboard", blackboard, "_blackboardPlayingBoolName", "Playing");
			preview.PreviewStarted += (s, e) => Console.WriteLine("  preview started at {0:F1} s", Time.time);
			preview.PreviewFinished += (s, e) => Console.WriteLine("  preview finished at {0:F1} s", Time.time);
			root.SetActive(true);
			EngineLoop.Frames(2);
			var tiles = studio.Source.DraggableObjects.Cast<DraggableAnimationEventBehaviour>().ToList();
			Console.WriteLine("tiles: " + Tiles(studio));
			var mark = CoreStub.Count;
			Console.WriteLine("tap " + tiles[0].ButtonText + ", then at once " + tiles[1].ButtonText);
			tiles[0].GetComponent<SendReportBehaviour>().SendReport();
			var during = tiles[0].Animator.GetBool("playing") && !tiles[0].DraggingAllowed;
			tiles[1].GetComponent<SendReportBehaviour>().SendReport();
			EngineLoop.Frames(3);
			Console.WriteLine("tap " + tiles[1].ButtonText + " again");
			tiles[1].GetComponent<SendReportBehaviour>().SendReport();
			var sent = SdkJobs.Settle(mark).Where(t => t.StartsWith("c:execanimationprofile")).ToList();
			return during && sent.Count == 2 && sent[0].Contains("id=" + tiles[0].BundleID + ";") && sent[1].Contains("id=" + tiles[1].BundleID + ";") && tiles[0].DraggingAllowed ? 0 : 1;
		}
	
		/// <summary>A finger takes the tile where it lies, moves it to a point of the screen and lets go.</summary>
		public static void Drag(AbstractDraggableObjectBehaviour tile, Vector2 to)
		{
			// The passthrough gets no event data and reads the pointer from Input.mousePosition,
			// set to the tile's position for the press and to the target for the drag; two frames
			// let the lists lay out after the drop.
			var passthrough = tile.GetComponent<DraggablePassthroughBehaviour>();
			Input.mousePosition = tile.RectTransform.position;
			passthrough.OnPointerDown(null);
			Input.mousePosition = to;
			passthrough.OnDrag(null);
			passthrough.OnPointerUp(null);
			EngineLoop.Frames(2);
		}

		/// <summary>The script area of the studio: a list that takes dropped tiles, ordered top to bottom.</summary>
		public static DraggableObjectContainerReorderableListBehaviour ScriptList(Studio studio)
		{
			var root = studio.Root;
			var camera = Add<Camera>(root);
			// The canvas gets a camera so screen points can be tested against the drop area.
			root.GetComponent<Canvas>().worldCamera = camera;
			var script = Inactive("Script", root);
			var area = script.AddComponent<RectTransform>();
			area.sizeDelta = new Vector2(200f, 400f);
			// A 200 by 400 area at (600, 300): the jobs drop at x 600 to land in it and at x 100
			// to miss it.
			area.position = new Vector3(600f, 300f, 0f);
			return Add<DraggableObjectContainerReorderableListBehaviour>(script, "_maxObjectCount", 8, "_layout", ContentLayout.Vertical,
				"_contentRect", area, "_droppableRectArea", area, "_canvas", root.GetComponent<Canvas>(), "_contentContainer", studio.Source);
		}

		/// <summary>
		/// Cheer is dropped at y 300 and the giggle, whose label starts "Super", higher at 450, so
		/// the giggle lies above; then Cheer is dragged to 480 to take the top line.
		/// </summary>
		public static int DragAndDrop(string[] args)
		{
			var studio = Build("Happy");
			var script = ScriptList(studio);
			Add<ContainerDraggableBackfillBehaviour>(studio.Root, "_draggableContentContainer", studio.Source);
			studio.Root.SetActive(true);
			EngineLoop.Frames(2);
			Func<string, DraggableAnimationEventBehaviour> source = name => studio.Source.DraggableObjects.Cast<DraggableAnimationEventBehaviour>().First(t => t.ButtonText.StartsWith(name));
			Func<string> show = () => "script: [" + string.Join(", ", script.DraggableObjects.Cast<DraggableAnimationEventBehaviour>().Select(t => t.ButtonText)) + "], source: " + studio.Source.DraggableObjects.Count + " tiles";
			Console.WriteLine("Cheer into the script");
			Drag(source("Cheer"), new Vector2(600f, 300f));
			Console.WriteLine(show());
			Console.WriteLine("the giggle above it");
			Drag(source("Super"), new Vector2(600f, 450f));
			Console.WriteLine(show());
			var order = show();
			Console.WriteLine("Cheer moved to the top");
			Drag(script.DraggableObjects.Cast<DraggableAnimationEventBehaviour>().First(t => t.ButtonText == "Cheer"), new Vector2(600f, 480f));
			Console.WriteLine(show());
			var reordered = script.DraggableObjects.Cast<DraggableAnimationEventBehaviour>().First().ButtonText == "Cheer";
			Console.WriteLine("the giggle dragged out of the script, a Cheer dropped nowhere");
			// The giggle, now last, goes to (100, 100) outside the area, and a new Cheer is
			// dropped at (100, 600); passes when one line is left and backfill has brought the
			// source back to two tiles.
			Drag(script.DraggableObjects.Cast<DraggableAnimationEventBehaviour>().Last(), new Vector2(100f, 100f));
			Drag(source("Cheer"), new Vector2(100f, 600f));
			EngineLoop.Frames(2);
			Console.WriteLine(show());
			return order.StartsWith("script: [Super") && reordered && script.DraggableObjects.Count == 1 && studio.Source.DraggableObjects.Count == 2 ? 0 : 1;
		}
	
		/// <summary>The studio with the car and an empty script.</summary>
		public static DraggableObjectContainerReorderableListBehaviour BuildScript(out Studio studio, out LMQToyAnimationControllerContainerBehaviour controller,
			out Cars.ToyAdapter.LMQToyAdapterContainerBehaviour car)
		{
			// The controller is made first and Build keeps its scene; backfill refills the source
			// after each tile taken into the script.
			controller = AnimationJobs.Controller(out car);
			studio = Build("Happy", false);
			var script = ScriptList(studio);
			Add<ContainerDraggableBackfillBehaviour>(studio.Root, "_draggableContentContainer", studio.Source);
			return script;
		}

		/// <summary>Drags the tiles named into the script, top to bottom.</summary>
		public static void Fill(Studio studio, params string[] lines)
		{
			for (var i = 0; i < lines.Length; i++)
			{
				var tile = studio.Source.DraggableObjects.Cast<DraggableAnimationEventBehaviour>().First(t => t.ButtonText.StartsWith(lines[i]));
				// Line i drops at y 450 - 60i, i.e. 450, 390, 330 for three lines, so later lines
				// lie lower; tiles match by label prefix, so "Super" picks the giggle.
				Drag(tile, new Vector2(600f, 450f - 60f * i));
			}
		}

		/// <summary>The script's graph: each line is played once the one before it finished, until the
		/// script ends or the stop is asked for.</summary>
		public static void RunScript(BundleIDSequencePlayerBehaviour player, NodeCanvas.Framework.Blackboard blackboard)
		{
			var finished = false;
			var stepDone = false;
			EventHandler<EventArgs> onFinished = (s, e) => finished = true;
			EventHandler<EventArgs> onStep = (s, e) => stepDone = true;
			player.ScriptFinished += onFinished;
			player.AnimationFinished += onStep;
			// The sequence is compiled once; each pass plays the next line and waits up to five
			// seconds for AnimationFinished. The loop ends on ScriptFinished or once the
			// blackboard's Stop, the name PlayScript gives StopPlayingScriptBehaviour, reads true.
			player.GenerateCompiledSequence();
			while (!finished && !blackboard.GetValue<bool>("Stop"))
			{
				stepDone = false;
				player.PlayAnimationSequence();
				EngineLoop.RunUntil(() => stepDone, 5f);
			}
			// Both handlers are removed so a later run on the same player attaches fresh ones.
			player.ScriptFinished -= onFinished;
			player.AnimationFinished -= onStep;
		}

		public static int PlayScript(string[] args)
		{
			Studio studio;
			LMQToyAnimationControllerContainerBehaviour controller;
			Cars.ToyAdapter.LMQToyAdapterContainerBehaviour car;
			var script = BuildScript(out studio, out controller, out car);
			var root = studio.Root;
			var blackboard = new NodeCanvas.Framework.Blackboard();
			var player = Add<BundleIDSequencePlayerBehaviour>(root, "_animationController", controller, "_contentPopulators", new List<CategoryContentPopulatorBehaviour> { studio.Populator },
				"_draggablesContainer", script, "_lmqToyAdapterContainer", car, "_contentRect", script.GetComponent<RectTransform>(), "_canvas", root.GetComponent<Canvas>(),
				"_blackboard", blackboard, "_scriptFinishedBoolName", "Finished");
			var stop = Add<SendReportBehaviour>(root);
			Add<CurrentlyPlayingLineVisualizerBehaviour>(root, "_bundleSequencePlayer", player, "_scriptList", script, "_stopButton", stop);
			var spinner = Add<Animator>(Inactive("Spinner", root));
			Add<StopPlayingScriptBehaviour>(root, "_blackboard", blackboard, "_blackboardStopBoolName", "Stop", "_blackboardPlayBoolName", "Play", "_animator", spinner,
				"_animatorSpinnerBoolName", "spinning", "_bundlePlayer", player, "_stopButton", stop);
			var playingReports = 0;
			Add<PlayingAnimationSequenceReporterBehaviour>(root, "_bundleIDSequencePlayer", player).Reported += (s, e) => playingReports++;
			root.SetActive(true);
			EngineLoop.Frames(2);
			var lines = new List<string>();
			// Each time a line starts, the 1-based positions of tiles whose playing flag is set
			// are recorded, e.g. "2" while the second line plays.
			player.PlayingAnimations += (s, e) =>
			{
				var playing = script.DraggableObjects.Cast<DraggableAnimationEventBehaviour>().Select((t, i) => t.Animator.GetBool("playing") ? (i + 1).ToString() : null);
				lines.Add(string.Join(",", playing.Where(p => p != null)));
				Console.WriteLine("  line {0} plays at {1:F1} s", lines.Last(), Time.time);
			};
			Fill(studio, "Cheer", "Super", "Cheer");
			Console.WriteLine("script: " + string.Join(", ", script.DraggableObjects.Cast<DraggableAnimationEventBehaviour>().Select(t => t.BundleID)));
			var mark = CoreStub.Count;
			RunScript(player, blackboard);
			Console.WriteLine("finished: " + blackboard.GetValue<bool>("Finished"));
			var sent = SdkJobs.Settle(mark).Count(t => t.StartsWith("c:execanimationprofile"));
			Console.WriteLine("again, stopped while the first line plays");
			// Finished is cleared so the second run is not taken as done; the added handler
			// presses stop at the first line that starts, and only while Stop is still false.
			blackboard.SetValue("Finished", false);
			player.PlayingAnimations += (s, e) => { if (!blackboard.GetValue<bool>("Stop")) stop.SendReport(); };
			RunScript(player, blackboard);
			Console.WriteLine("spinner after the stop: {0}; finished: {1}; lines reported playing: {2}", spinner.GetBool("spinning"), blackboard.GetValue<bool>("Finished"), playingReports);
			return sent == 3 && lines.Take(3).SequenceEqual(new[] { "1", "2", "3" }) && lines.Count == 4 && playingReports == 4 && blackboard.GetValue<bool>("Stop") && !spinner.GetBool("spinning") ? 0 : 1;
		}
	
		/// <summary>The save and load panel: three slots, the save and load buttons and the overwrite question.</summary>
		public class SlotsPanel
		{
			public SendReportBehaviour Save, Load, Continue, Cancel, Saved;
			public List<SendReportBehaviour> Slots;
			public GameObject OverwritePanel;
			public Text Title, Subtitle;
			public DraggableObjectContainerReorderableListBehaviour Script;
			public Studio Studio;
		}

		public static SlotsPanel BuildSlots()
		{
			var panel = new SlotsPanel();
			Studio studio;
			LMQToyAnimationControllerContainerBehaviour controller;
			Cars.ToyAdapter.LMQToyAdapterContainerBehaviour car;
			var script = panel.Script = BuildScript(out studio, out controller, out car);
			panel.Studio = studio;
			var root = studio.Root;
			var player = Add<BundleIDSequencePlayerBehaviour>(root, "_animationController", controller, "_contentPopulators", new List<CategoryContentPopulatorBehaviour> { studio.Populator },
				"_draggablesContainer", script, "_lmqToyAdapterContainer", car, "_contentRect", script.GetComponent<RectTransform>(), "_canvas", root.GetComponent<Canvas>(),
				"_blackboard", new NodeCanvas.Framework.Blackboard(), "_scriptFinishedBoolName", "Finished");
			var slots = Inactive("Slots", root);
			// Each slot and panel button carries a Button, an EventTrigger and the
			// SendReportBehaviour the jobs press.
			Func<string, SendReportBehaviour> button = name =>
			{
				var go = Inactive(name, slots);
				Add<Button>(go);
				Add<UnityEngine.EventSystems.EventTrigger>(go);
				return Add<SendReportBehaviour>(go);
			};
			panel.Slots = new[] { "Slot1", "Slot2", "Slot3" }.Select(button).ToList();
			panel.Save = button("Save");
			panel.Load = button("Load");
			panel.Continue = button("Continue");
			panel.Cancel = button("Cancel");
			panel.Saved = Add<SendReportBehaviour>(slots);
			panel.OverwritePanel = Inactive("Overwrite", slots);
			// Scripts go through a file manager on the persistent data path, so a later BuildSlots
			// reads slots saved by an earlier one.
			Add<ScriptsSerializationBehaviour>(root, "_fileManager", Add<IO.PersistentDataFileManager>(slots, "_dataPath", IO.DataPath.PersistentDataPath),
				"_bundleIDSequencePlayer", player, "_saveButton", panel.Save, "_loadButton", panel.Load, "_scriptButtons", panel.Slots.Cast<ModulePresentationV2.AbstractMonitorBehaviour>().ToList(),
				"_contentPopulator", studio.Populator, "_scriptContainer", script, "_scriptScrollRect", root.GetComponent<ScrollRect>(), "_overwriteSavePanel", panel.OverwritePanel,
				"_continueButton", panel.Continue, "_cancelButton", panel.Cancel, "_overwritePanelAnimator", Add<Animator>(panel.OverwritePanel), "_scriptSavedReporter", panel.Saved);
			Add<SaveLoadPanelTextSetterBehaviour>(slots, "_titleText", panel.Title = Add<Text>(Inactive("Title", slots)), "_subtitleText", panel.Subtitle = Add<Text>(Inactive("Subtitle", slots)),
				"_saveButton", panel.Save, "_loadButton", panel.Load, "_saveLocalizationKey", "Studio/Save", "_loadLocalizationKey", "Studio/Load", "_chooseScriptKey", "Studio/Choose");
			// The overwrite question starts hidden; SaveAndLoad sees that it was asked by the
			// panel becoming active.
			panel.OverwritePanel.SetActive(false);
			root.SetActive(true);
			EngineLoop.Frames(2);
			return panel;
		}

		public static string Lines(DraggableObjectContainerReorderableListBehaviour script)
		{
			// Script lines as bundle IDs, top to bottom, comma separated.
			return string.Join(", ", script.DraggableObjects.Cast<DraggableAnimationEventBehaviour>().Select(t => t.BundleID));
		}

		/// <summary>
		/// Saves two lines in slot 1, adds a Cheer at the top and saves to slot 1 again, which must
		/// raise the overwrite panel before Continue. A fresh BuildSlots stands for the restarted
		/// app. Loading slot 1 must give "12, 12, 11", slot 2 must be unusable, and the titles must
		/// come from the Studio/ texts.
		/// </summary>
		public static int SaveAndLoad(string[] args)
		{
			var panel = BuildSlots();
			panel.Saved.Reported += (s, e) => Console.WriteLine("  saved");
			Fill(panel.Studio, "Cheer", "Super");
			Console.WriteLine("save [{0}] in slot 1", Lines(panel.Script));
			panel.Save.SendReport();
			var saveTitle = panel.Title.text + " / " + panel.Subtitle.text;
			Console.WriteLine("  the panel: " + saveTitle);
			panel.Slots[0].SendReport();
			Fill(panel.Studio, "Cheer");
			Console.WriteLine("save [{0}] in slot 1 again", Lines(panel.Script));
			panel.Save.SendReport();
			panel.Slots[0].SendReport();
			var asked = panel.OverwritePanel.activeSelf;
			Console.WriteLine("  asked before overwriting: " + asked);
			panel.Continue.SendReport();
			Console.WriteLine("the app closes and starts again");
			panel = BuildSlots();
			panel.Load.SendReport();
			Console.WriteLine("  the panel: {0} / {1}", panel.Title.text, panel.Subtitle.text);
			Console.WriteLine("  slots to load: " + string.Join(", ", panel.Slots.Select(b => b.name + " " + b.GetComponent<Button>().interactable)));
			panel.Slots[0].SendReport();
			Console.WriteLine("  loaded from slot 1: [{0}]", Lines(panel.Script));
			return asked && Lines(panel.Script) == "12, 12, 11" && !panel.Slots[1].GetComponent<Button>().interactable && saveTitle == "Save your script / Choose a slot" && panel.Title.text == "Load a script" ? 0 : 1;
		}
	
		/// <summary>The drive screen's saved scripts: a toggle a slot, over the car.</summary>
		public static PlaySavedScriptBehaviour SavedScripts(out List<Toggle> toggles, out Cars.ToyAdapter.LMQToyAdapterContainerBehaviour car)
		{
			var controller = AnimationJobs.Controller(out car);
			var go = Inactive("SavedScripts");
			var group = Add<ToggleGroup>(go);
			// The three toggles share one group, so at most one slot is on at a time.
			toggles = new[] { "Slot1", "Slot2", "Slot3" }.Select(n =>
			{
				var toggleObject = Inactive(n, go);
				Add<UnityEngine.EventSystems.EventTrigger>(toggleObject);
				var toggle = Add<Toggle>(toggleObject);
				toggle.group = group;
				return toggle;
			}).ToList();
			var nav = Inactive("Back", go);
			Add<Button>(nav);
			Add<UnityEngine.EventSystems.EventTrigger>(nav);
			// The file manager uses the same persistent data path as the studio's save panel, so
			// its saved slots can be played here.
			return Add<PlaySavedScriptBehaviour>(go, "_buttonList", toggles, "_navButtons", new List<ModulePresentationV2.AbstractMonitorBehaviour> { Add<SendReportBehaviour>(nav) },
				"_toggleGroup", group, "_lmqToyAdapterContainer", car, "_fileManager", Add<IO.PersistentDataFileManager>(go, "_dataPath", IO.DataPath.PersistentDataPath),
				"_animationController", controller);
		}

		public static int PlaySaved(string[] args)
		{
			var panel = BuildSlots();
			Fill(panel.Studio, "Cheer", "Super", "Cheer");
			panel.Save.SendReport();
			panel.Slots[1].SendReport();
			Console.WriteLine("saved in slot 2: [{0}]; the drive screen opens", Lines(panel.Script));
			Cars.ToyAdapter.LMQToyAdapterContainerBehaviour car;
			List<Toggle> toggles;
			var player = SavedScripts(out toggles, out car);
			var go = player.gameObject;
			player.ScriptStarted += (s, e) => Console.WriteLine("  script started at {0:F1} s", Time.time);
			player.ScriptFinished += (s, e) => Console.WriteLine("  script finished at {0:F1} s", Time.time);
			go.SetActive(true);
			EngineLoop.Frame();
			Console.WriteLine("slots that can play: " + string.Join(", ", toggles.Where(t => t.interactable).Select(t => t.name)));
			var mark = CoreStub.Count;
			Console.WriteLine("slot 2 on");
			// Six frames for the three saved lines; three execanimationprofile texts are expected.
			toggles[1].isOn = true;
			EngineLoop.Frames(6);
			var played = SdkJobs.Settle(mark).Count(t => t.StartsWith("c:execanimationprofile"));
			Console.WriteLine("slot 2 on again, then off while the car is at the first line");
			CoreStub.Set("unknownbundle", "12");
			toggles[1].isOn = true;
			// The mark is taken after the toggle goes on, so only texts after the switch-off
			// count; none are expected within four seconds, and the toggle must end off and still
			// usable.
			var from = CoreStub.Count;
			toggles[1].isOn = false;
			EngineLoop.RunFor(4f);
			var afterStop = SdkJobs.Settle(from).Count(t => t.StartsWith("c:execanimationprofile"));
			Console.WriteLine("slot 2 is {0}; usable slots: {1}", toggles[1].isOn ? "on" : "off", string.Join(", ", toggles.Where(t => t.interactable).Select(t => t.name)));
			return played == 3 && afterStop == 0 && !toggles[1].isOn && toggles[1].interactable ? 0 : 1;
		}
	
		public static int Tutorial(string[] args)
		{
			SdkJobs.StartScene();
			var pages = new[] { "Welcome", "Pick a category", "Drag a tile", "Edit the script", "Save it", "Play it", "Load it" };
			DataJobs.LoadSheet(SdkServiceJobs.WriteFile("StudioTutorialSheet.txt", "Key,Type,Desc,English [en]\n" +
				string.Concat(pages.Select((p, i) => "StudioTutorial/" + (i + 1) + ",Text,," + p + "\n"))));
			// Clearing the pref makes this the studio's first opening.
			ValneRen.PlayerPrefsAdapter.SetBool(ValneRen.Tutorial.ActingStudio, false);
			var go = Inactive("StudioTutorial");
			var next = Add<SendReportBehaviour>(Inactive("Next", go));
			var prev = Add<SendReportBehaviour>(Inactive("Prev", go));
			var help = Add<SendReportBehaviour>(go);
			var animatedIn = Add<SendReportBehaviour>(go);
			var finished = Add<SendReportBehaviour>(go);
			var body = Add<Text>(Inactive("Body", go));
			var page = Add<Text>(Inactive("Page", go));
			var controlPanel = Add<Animator>(Inactive("ControlPanel", go));
			var controls = new[] { "Play", "Save", "Load", "Edit" }.Select(n => Add<Button>(Inactive(n, go))).ToList();
			// Load starts disabled, so three of the four controls are expected usable at the end.
			controls[2].interactable = false;
			Add<ActingStudioTutorialFlowBehaviour>(go, "_animator", Add<Animator>(go), "_controlPanelAnimator", controlPanel, "_studioTrigger", "studio",
				"_valneRenKey", BaseJobs.Pref(ValneRen.SytavanPrefKeyCategory.Tutorial, "ActingStudio"), "_helpButton", help, "_nextButton", next, "_prevButton", prev,
				"_titleText", Add<Text>(Inactive("Title", go)), "_bodyText", body, "_pageNumber", page, "_bodyTextKeys", pages.Select((p, i) => "StudioTutorial/" + (i + 1)).ToList(),
				"_controlButtons", controls, "_tutorialFinishedReporter", finished, "_sceneAnimatedInReporter", animatedIn);
			var skip = Add<SendReportBehaviour>(go);
			Add<Cars.Utils.SetBoolSytavanPrefOnReported>(go, "_monitor", skip, "_sytavanPrefKey", "Tutorial.ActingStudio", "_valueToSet", true);
			go.SetActive(true);
			// A page shows as "number: body [names of usable controls]", with " editing" added
			// while the control panel's edit flag is set.
			Func<string> shown = () => page.text + ": " + body.text + " [" + string.Join(" ", controls.Where(c => c.interactable).Select(c => c.name)) + "]" + (controlPanel.GetBool("edit") ? " editing" : "");
			Console.WriteLine("the studio opens for the first time");
			animatedIn.SendReport();
			Console.WriteLine(shown());
			// PageThrough presses next across the pages and returns what each showed; the third
			// page must be in edit mode and the fourth must have only Edit usable, and the next
			// press ends the tutorial.
			var seen = BaseJobs.PageThrough(next, pages.Length, shown);
			next.SendReport();
			var done = ValneRen.PlayerPrefsAdapter.GetBool(ValneRen.Tutorial.ActingStudio);
			Console.WriteLine("done: {0}, controls back: [{1}]", done, string.Join(" ", controls.Where(c => c.interactable).Select(c => c.name)));
			Console.WriteLine("the studio opens again");
			// Body is cleared before the second opening and must stay empty, since the tutorial is
			// saved as seen, until help brings back page 1.
			body.text = "";
			animatedIn.SendReport();
			var quiet = body.text == "";
			help.SendReport();
			Console.WriteLine("help: " + shown());
			ValneRen.PlayerPrefsAdapter.SetBool(ValneRen.Tutorial.ActingStudio, false);
			// The pref is cleared again so the skip report alone sets it back to true.
			skip.SendReport();
			Console.WriteLine("skipped, saved as seen: " + ValneRen.PlayerPrefsAdapter.GetBool(ValneRen.Tutorial.ActingStudio));
			var languages = ScriptableObject.CreateInstance<Cars.App.SupportedLanguageScriptableObject>();
			Set(languages, "_supportedLanguages", new[] { SystemLanguage.English, SystemLanguage.French, SystemLanguage.ChineseSimplified });
			Set(languages, "_audioBankDirectory", "LMQ_AppAudio");
			Set(languages, "_audioBankExtension", "_Soundbank.bnk");
			// Each path is printed without the persistent data folder and its separator; Finnish
			// is not in the supported list and is expected to get the English bank.
			foreach (var language in new[] { SystemLanguage.French, SystemLanguage.ChineseSimplified, SystemLanguage.Finnish })
				Console.WriteLine("{0}: {1}", language, languages.GetAudioBankPath(language).Substring(Application.persistentDataPath.Length + 1));
			return seen[2].EndsWith("editing") && seen[3].Contains("[Edit]") && done && controls.Count(c => c.interactable) == 3 && quiet && page.text == "1"
				&& ValneRen.PlayerPrefsAdapter.GetBool(ValneRen.Tutorial.ActingStudio) && languages.GetAudioBankPath(SystemLanguage.Finnish).EndsWith("English_Soundbank.bnk") ? 0 : 1;
		}
	
		public static int Blocks(string[] args)
		{
			var studio = Build("Happy");
			var root = studio.Root;
			var script = ScriptList(studio);
			var backfill = Add<ContainerDraggableBackfillBehaviour>(root, "_draggableContentContainer", studio.Source);
			var oneAtATime = Add<DisableMultipleDragBehaviour>(root, "_categoryPopulator", studio.Populator, "_backfiller", backfill, "_categoryDisplay", studio.Categories,
				"_sourceContainer", studio.Source, "_scriptContainer", script);
			Add<DraggablePlacedSpriteSetterBehaviour>(root, "_scriptContainer", script);
			var blackboard = new NodeCanvas.Framework.Blackboard();
			Add<ScriptCountBehaviour>(root, "_blackboard", blackboard, "_blackboardScriptCountName", "ScriptCount", "_reorderableListContainer", script,
				"_clearButton", Add<SendReportBehaviour>(root));
			var editBar = Add<Animator>(Inactive("EditBar", root));
			Add<ToggleEditBarDisplayBehaviour>(root, "_populator", studio.Populator, "_backfiller", backfill, "_animator", editBar, "_animatorBoolName", "on");
			var app = Add<Cars.Utils.AppBackgroundingMonitorContainer>(root);
			Add<DestroyDraggableOnAppBackgroundedBehaviour>(root, "_sourceDraggableContainer", studio.Source, "_reorderableDraggableContainer", script,
				"_appBackgroundedContainer", app, "_multidragDisabler", oneAtATime);
			root.SetActive(true);
			EngineLoop.Frames(2);
			var tiles = studio.Source.DraggableObjects.Cast<DraggableAnimationEventBehaviour>().ToList();
			// Made after activation on its own object, it watches the first tile and counts its
			// releases.
			var released = Add<ReportOnDraggableReleasedBehaviour>(Inactive("Released"), "_draggable", tiles[0]);
			released.gameObject.SetActive(true);
			var releases = 0;
			released.Reported += (s, e) => releases++;
			Console.WriteLine("a finger on {0}", tiles[0].ButtonText);
			Input.mousePosition = tiles[0].RectTransform.position;
			tiles[0].GetComponent<DraggablePassthroughBehaviour>().OnPointerDown(null);
			// While the first tile is held, every other source tile is expected to have dragging
			// turned off.
			var others = tiles.Skip(1).All(t => !t.DraggingAllowed);
			Console.WriteLine("  the other tiles can be dragged: {0}; edit bar shown: {1}", !others, editBar.GetBool("on"));
			Input.mousePosition = new Vector2(600f, 300f);
			tiles[0].GetComponent<DraggablePassthroughBehaviour>().OnDrag(null);
			tiles[0].GetComponent<DraggablePassthroughBehaviour>().OnPointerUp(null);
			EngineLoop.Frames(2);
			// After the drop the tile's placed flag, a ScriptCount of 1 and a single release are
			// checked.
			var placed = script.DraggableObjects.Cast<DraggableAnimationEventBehaviour>().Select(t => t.Animator.GetBool("placed")).ToList();
			Console.WriteLine("  released {0} time(s); in the script: {1} (placed: {2}); edit bar shown: {3}; all draggable again: {4}", releases, blackboard.GetValue<int>("ScriptCount"),
				string.Join(",", placed), editBar.GetBool("on"), studio.Source.DraggableObjects.All(t => t.DraggingAllowed));
			var afterDrop = blackboard.GetValue<int>("ScriptCount");
			Console.WriteLine("a tile in the finger when the app goes away");
			var second = studio.Source.DraggableObjects.Cast<DraggableAnimationEventBehaviour>().Last();
			Input.mousePosition = second.RectTransform.position;
			second.GetComponent<DraggablePassthroughBehaviour>().OnPointerDown(null);
			// Pausing the loop stands for the app going to the background while the second tile is
			// held; that tile is expected to be destroyed.
			EngineLoop.Pause(true);
			EngineLoop.Frames(2);
			EngineLoop.Pause(false);
			EngineLoop.Frames(2);
			// Unity's overloaded == reports a destroyed object as null, so this is true once the
			// tile is destroyed even though the reference remains.
			var gone = second == null;
			Console.WriteLine("  the dragged tile is gone: {0}; tiles left to drag: {1}", gone, studio.Source.DraggableObjects.Count(t => t != null && t.DraggingAllowed));
			return others && releases == 1 && afterDrop == 1 && placed.All(p => p) && gone ? 0 : 1;
		}
	}
}
