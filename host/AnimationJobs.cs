using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AssemblyCSharp;
using Cars.Animation;
using Cars.GameEvent;
using Cars.ToyAdapter;
using ModulePresentationV2;
using UnityEngine;
using ValneRen;
using static Host.SceneBuilder;

namespace Host
{
	/// <summary>The car's animations (Cars.Animation): the catalogue, playing bundles one at a time,
	/// and animations for game events.</summary>
	public static class AnimationJobs
	{
		public static IEnumerable<Job> All
		{
			get
			{
				yield return new Job("animcatalogue", "load the catalogue of car animations by category", Catalogue);
				yield return new Job("animqueue", "play animation bundles on the car one at a time, queued, with a timeout", Queue);
				yield return new Job("gameeventanim", "a car animation of a category for a game event, one at a time", GameEventAnimation);
			}
		}

		/// <summary>The car's animations as the updates leave them: small animation files packed with
		/// their keys, categories and bundle ids, and the manifest the app reads.</summary>
		public static void WriteManifest()
		{
			var source = Path.Combine(Application.temporaryCachePath, "animations");
			Directory.CreateDirectory(source);
			var animations = new[] { new { Key = "Giggle", Category = "Happy", Bundle = 11 }, new { Key = "Cheer", Category = "Happy", Bundle = 12 },
				new { Key = "Sigh", Category = "Sad", Bundle = 21 }, new { Key = "Yawn", Category = "Idle", Bundle = 31 } };
			var packer = new RobotAnimationPacker();
			for (var i = 0; i < animations.Length; i++)
			{
				var file = Path.Combine(source, animations[i].Key.ToLowerInvariant() + ".bin");
				File.WriteAllBytes(file, Enumerable.Range(0, 16).Select(b => (byte)(b * (i + 3))).ToArray());
				packer.AddAnimationFile(file);
				packer.SetKey(i, animations[i].Key);
				packer.AddCategory(i, animations[i].Category);
				packer.SetBundleId(i, animations[i].Bundle);
			}
			Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "LMQ_Animation"));
			packer.GenerateManifest(Path.Combine(Application.persistentDataPath, "LMQ_Animation", "AnimationManifest.bin"));
			PlayerPrefsAdapter.SetString(ValneRen.DataPath.AnimationManifest, Path.Combine("LMQ_Animation", "AnimationManifest.bin"));
		}

		/// <summary>The manifest provider of a scene, reading the given categories.</summary>
		public static AnimationManifestProviderBehaviour Provider(GameObject go, params string[] categories)
		{
			return Add<AnimationManifestProviderBehaviour>(go, "_manifestPath", BaseJobs.Pref(SytavanPrefKeyCategory.DataPath, "AnimationManifest"), "_categories", categories.ToList());
		}

		public static int Catalogue(string[] args)
		{
			SdkJobs.StartScene();
			WriteManifest();
			var go = Inactive("Studio");
			var provider = Provider(go, "Happy", "Sad");
			go.SetActive(true);
			foreach (var category in new[] { "Happy", "Sad", "Idle" })
			{
				var found = provider.GetAnimationsByCategory(category);
				Console.WriteLine("{0}: {1}", category, found == null ? "none" : string.Join(", ", found.Select(a => a.Key + " (bundle " + a.BundleId + ")")));
			}
			Console.WriteLine("in the catalogue: " + string.Join(", ", provider.GetAnimations().Select(a => a.Key)));
			return provider.ManifestFullyLoaded && provider.GetAnimationsByCategory("Happy").Count == 2 && provider.GetAnimationsByCategory("Idle") == null ? 0 : 1;
		}

		/// <summary>The app with the car connected and its animation controller.</summary>
		public static LMQToyAnimationControllerContainerBehaviour Controller(out LMQToyAdapterContainerBehaviour car)
		{
			car = ConnectionJobs.BuildApp();
			ConnectionJobs.Connect(car);
			var go = Inactive("Animations");
			Add<LMQToyAnimationControllerBehaviour>(go, "_toyAdapter", car, "_secondsToTimeout", 3f);
			var controller = Add<LMQToyAnimationControllerContainerBehaviour>(go);
			go.SetActive(true);
			EngineLoop.Frame();
			return controller;
		}

		public static int Queue(string[] args)
		{
			LMQToyAdapterContainerBehaviour car;
			var controller = Controller(out car);
			var completed = new List<ushort>();
			controller.AnimationStarted += (s, e) => Console.WriteLine("  started at {0:F1} s", Time.time);
			controller.AnimationComplete += (s, e) => { completed.Add(e.USHORT); Console.WriteLine("  bundle {0} complete at {1:F1} s", e.USHORT, Time.time); };
			var mark = CoreStub.Count;
			Console.WriteLine("three bundles, queued");
			controller.PlayAnimation(new List<ushort> { 11, 12, 21 }, true);
			Console.WriteLine("one more, not queued, while playing");
			controller.PlayAnimation(31);
			EngineLoop.Frames(6);
			Console.WriteLine("a bundle the car does not have, then one it has");
			CoreStub.Set("unknownbundle", "99");
			controller.PlayAnimation(99);
			controller.PlayAnimation(12, true);
			EngineLoop.RunFor(4f);
			SdkJobs.Settle(mark);
			Console.WriteLine("playing: " + controller.IsPlaying);
			return completed.SequenceEqual(new ushort[] { 11, 12, 21, 99, 12 }) && !controller.IsPlaying ? 0 : 1;
		}

		public static int GameEventAnimation(string[] args)
		{
			LMQToyAdapterContainerBehaviour car;
			Controller(out car);
			WriteManifest();
			var go = Inactive("Reactions");
			var provider = Provider(go, "Happy", "Sad");
			var win = Add<SendReportBehaviour>(go);
			var lose = Add<SendReportBehaviour>(go);
			var cheer = Add<GameEventToyAnimationBehaviour>(go, "_toyAdapter", car, "_event", new AbstractGameEventBehaviour[] { Add<TriggerGameEventOnReported>(go, "_monitors", new AbstractMonitorBehaviour[] { win }) },
				"_manifestCategory", "Happy");
			var sulk = Add<GameEventToyAnimationBehaviour>(go, "_toyAdapter", car, "_event", new AbstractGameEventBehaviour[] { Add<TriggerGameEventOnReported>(go, "_monitors", new AbstractMonitorBehaviour[] { lose }) },
				"_manifestCategory", "Sad");
			Add<GameEventToyAnimationManagerBehaviour>(go, "_manifestProvider", provider, "_animations", new[] { cheer, sulk });
			go.SetActive(true);
			EngineLoop.Frame();
			var mark = CoreStub.Count;
			Console.WriteLine("a win, and a loss while the car still cheers");
			win.SendReport();
			lose.SendReport();
			EngineLoop.Frames(3);
			Console.WriteLine("a loss");
			lose.SendReport();
			var sent = SdkJobs.Settle(mark).Where(t => t.StartsWith("c:execanimationprofile")).ToList();
			return sent.Count == 2 && (sent[0].Contains("id=11;") || sent[0].Contains("id=12;")) && sent[1].Contains("id=21;") ? 0 : 1;
		}
	}
}
