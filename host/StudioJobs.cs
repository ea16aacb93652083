using System;
using System.Collections.Generic;
using System.Linq;
using AssemblyCSharp;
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
		}

		/// <summary>The animations' names in the app's language sheet.</summary>
		public static void LoadNames()
		{
			global::Localization.LocalizationSource.SetLocSource(SdkServiceJobs.WriteFile("StudioSheet.txt", "Key,Type,Desc,English [en]\n" +
				"Giggle,Text,,Supercalifragilisticexpialidocious giggle\nCheer,Text,,Cheer\nSigh,Text,,A long sigh: the longest sigh anyone ever heard\nYawn,Text,,Yawn\n" +
				"Studio/Happy,Text,,Happy\nStudio/Sad,Text,,Sad\n"));
		}

		/// <summary>The tiles' list and the prefab a tile is made from, as the studio scene holds them.</summary>
		public static Studio Build(string firstCategory)
		{
			SdkJobs.StartScene();
			AnimationJobs.WriteManifest();
			LoadNames();
			var studio = new Studio();
			var root = studio.Root = Inactive("Studio");
			var canvas = Add<Canvas>(root);
			root.AddComponent<RectTransform>();
			var space = Inactive("DraggableSpace", root);
			space.AddComponent<RectTransform>();
			var content = Inactive("Content", root);
			var contentRect = content.AddComponent<RectTransform>();
			studio.Source = Add<DraggableObjectContainerListBehaviour>(content);
			var tile = EngineLoop.Prefab("Tile");
			var tileRect = tile.AddComponent<RectTransform>();
			var label = Inactive("Label", tile);
			Add<DraggableAnimationEventBehaviour>(tile, "_buttonTextField", Add<Text>(label), "_animator", Add<Animator>(tile), "_blackboard", new NodeCanvas.Framework.Blackboard(),
				"_buttonClickReport", Add<SendReportBehaviour>(tile), "_button", Add<Button>(tile), "_draggablePassthrough", Add<DraggablePassthroughBehaviour>(tile),
				"_rectTransform", tileRect, "_draggingAllowed", true);
			studio.Provider = AnimationJobs.Provider(root, "Happy", "Sad", "Idle");
			studio.Populator = Add<CategoryContentPopulatorBehaviour>(root, "_manifestKey", firstCategory, "_draggableSourceContainer", studio.Source,
				"_draggableEventPrefab", tile.GetComponent<DraggableAnimationEventBehaviour>(), "_animationManifestProvider", studio.Provider, "_contentRect", contentRect,
				"_scrollRect", Add<ScrollRect>(root), "_canvas", canvas, "_draggableSpace", space);
			return studio;
		}

		public static string Tiles(Studio studio)
		{
			return string.Join(" | ", studio.Source.DraggableObjects.Cast<DraggableAnimationEventBehaviour>().Select(t => t.BundleID + " " + t.GetComponentInChildren<Text>().text));
		}

		public static int Tiles(string[] args)
		{
			var studio = Build("Happy");
			var root = studio.Root;
			var animator = Add<Animator>(root);
			animator.AddBehaviour<ReportStateEnterAndExitStateMachineBehaviour>("BeginRefresh");
			var states = Add<AnimatorStateChangedReporterBehaviour>(root, "_animator", animator);
			var refreshEnded = Add<SendReportBehaviour>(root);
			var title = Add<Text>(Inactive("Title", root));
			var toggles = new[] { "Happy", "Sad" }.Select(c => Add<Toggle>(Inactive(c + "Toggle", root))).ToList();
			var senders = toggles.Select((t, i) => Add<SendManifestKeyOnToggledOnBehaviour>(t.gameObject, "_manifestKey", i == 0 ? "Happy" : "Sad", "_toggle", t)).ToList();
			var manager = Add<CategoryDisplayManagerBehaviour>(root, "_contentPopulator", studio.Populator, "_animator", animator, "_toggles", senders,
				"_beginRefreshExited", Add<ReportOnAnimatorStateExitedBehaviour>(root, "_animatorStateChangedReporter", states, "_stateName", "BeginRefresh"),
				"_endRefreshExited", refreshEnded, "_animationManifest", studio.Provider, "_titleField", title, "_categoryToggles", toggles,
				"_keyPairs", new List<CategoryKeyTitleKeyPair> { new CategoryKeyTitleKeyPair { _categopryLocalizationKey = "Studio/Happy", _categoryManifestKey = "Happy" },
					new CategoryKeyTitleKeyPair { _categopryLocalizationKey = "Studio/Sad", _categoryManifestKey = "Sad" } },
				"_currentManifestKey", "Happy");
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
	}
}
