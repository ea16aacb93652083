/*
 * Registers five jobs for the car's animations. WriteManifest and SaveManifest pack sample
 * animation files, write the manifest under the persistent data path and store its relative path
 * in PlayerPrefsAdapter, and Provider gives a scene a manifest reader limited to chosen
 * categories. Controller connects the app to the car and adds an animation controller with a
 * timeout. The jobs that talk to the car note CoreStub.Count before acting and then check only the
 * messages received after that mark. Each job returns 0 when its checks hold and 1 otherwise.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AssemblyCSharp;
using Cars.Animation;
using Cars.GameEvent;
using Cars.SMConditions;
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
				yield return new Job("randomanims", "a random animation of a category on a report, a callback, a bump, a touch on the car and at start; a sound on a report", RandomAnimations);
				yield return new Job("animpack", "pack animation files, edit their keys, categories and bundles, save, load, unpack with a check, write the manifest", Pack);
				yield return new Job("gameeventanim", "a car animation of a category for a game event, one at a time", GameEventAnimation);
			}
		}

		/// <summary>The car's animations as the updates leave them: small animation files packed with
		/// their keys, categories and bundle ids, and the manifest the app reads.</summary>
		public static void WriteManifest()
		{
			var source = Path.Combine(Application.temporaryCachePath, "animations");
			Directory.CreateDirectory(source);
			// Happy holds bundles 11 and 12, Sad holds 21, and Idle holds 31. The jobs below check
			// these ids.
			var animations = new[] { new { Key = "Giggle", Category = "Happy", Bundle = 11 }, new { Key = "Cheer", Category = "Happy", Bundle = 12 },
				new { Key = "Sigh", Category = "Sad", Bundle = 21 }, new { Key = "Yawn", Category = "Idle", Bundle = 31 } };
			var packer = new RobotAnimationPacker();
			for (var i = 0; i < animations.Length; i++)
			{
				var file = Path.Combine(source, animations[i].Key.ToLowerInvariant() + ".bin");
				// Sixteen bytes of b * (i + 3), so each file differs. For example, i = 0 gives 0,
				// 3, 6, up to 45.
				File.WriteAllBytes(file, Enumerable.Range(0, 16).Select(b => (byte)(b * (i + 3))).ToArray());
				packer.AddAnimationFile(file);
				// Index i addresses the file added in the same pass, since each pass adds exactly
				// one file.
				packer.SetKey(i, animations[i].Key);
				packer.AddCategory(i, animations[i].Category);
				packer.SetBundleId(i, animations[i].Bundle);
			}
			SaveManifest(packer);
		}

		/// <summary>Writes the pack's manifest where the app reads it and saves its place, as an update does.</summary>
		public static void SaveManifest(RobotAnimationPacker packer)
		{
			// The stored path is relative to persistentDataPath, while the manifest itself is
			// written to the full path.
			var manifest = Path.Combine("LMQ_Animation", "AnimationManifest.bin");
			Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "LMQ_Animation"));
			packer.GenerateManifest(Path.Combine(Application.persistentDataPath, manifest));
			PlayerPrefsAdapter.SetString(ValneRen.DataPath.AnimationManifest, manifest);
		}

		/// <summary>The manifest provider of a scene, reading the given categories.</summary>
		public static AnimationManifestProviderBehaviour Provider(GameObject go, params string[] categories)
		{
			// _manifestPath takes the DataPath pref entry named AnimationManifest.
			return Add<AnimationManifestProviderBehaviour>(go, "_manifestPath", BaseJobs.Pref(SytavanPrefKeyCategory.DataPath, "AnimationManifest"), "_categories", categories.ToList());
		}

		public static int Catalogue(string[] args)
		{
			SdkJobs.StartScene();
			WriteManifest();
			var go = Inactive("Studio");
			// Only Happy and Sad are read, so Idle yields null even though Yawn is in the
			// manifest. Happy holds Giggle and Cheer, which gives the count of 2 that is checked.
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
			// An animation that never reports completion is given up on after 3 s.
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
			// The three bundles are queued and are expected to complete in order. The 31 requested
			// below is missing from the expected list, so a request that is not queued during
			// playback is expected not to complete.
			controller.PlayAnimation(new List<ushort> { 11, 12, 21 }, true);
			Console.WriteLine("one more, not queued, while playing");
			controller.PlayAnimation(31);
			EngineLoop.Frames(6);
			Console.WriteLine("a bundle the car does not have, then one it has");
			// The car is set to report bundle 99 as unknown. RunFor then gives 4 s, which outlasts
			// the 3 s timeout, and 99 is still expected among the completions.
			CoreStub.Set("unknownbundle", "99");
			controller.PlayAnimation(99);
			controller.PlayAnimation(12, true);
			EngineLoop.RunFor(4f);
			SdkJobs.Settle(mark);
			Console.WriteLine("playing: " + controller.IsPlaying);
			return completed.SequenceEqual(new ushort[] { 11, 12, 21, 99, 12 }) && !controller.IsPlaying ? 0 : 1;
		}

		public static int RandomAnimations(string[] args)
		{
			LMQToyAdapterContainerBehaviour car;
			var controller = Controller(out car);
			WriteManifest();
			var go = Inactive("Reactions");
			// Idle holds only bundle 31, so the animation at start must send id 31.
			var onStart = Add<Cars.Studio.PlayRandomBundleIDOnStartBehaviour>(go, "_manifestKey", "Idle", "_toyAdapter", car);
			var provider = Provider(go, "Happy", "Sad", "Idle");
			Set(onStart, "_animationManifestProvider", provider);
			var button = Add<SendReportBehaviour>(go);
			var callback = Add<SendReportBehaviour>(Inactive("Callback", go));
			var bump = Add<Cars.Driving.ManeuverDetectors.CollisionManeuverDetectorBehaviour>(go, "_maneuverType", Cars.Driving.ManeuverDetectors.ManeuverType.Collision, "_toyContainer", car);
			Add<PlayRandomAnimationOnReportedBehaviour>(go, "_animationController", controller, "_animationManifest", provider, "_manifestCategory", "Happy", "_monitor", button);
			Add<PlayRandomAnimationOnCallbackBehaviour>(go, "_animationController", controller, "_animationManifest", provider, "_manifestCategory", "Sad",
				"_eventWrapper", Add<EventHandlerWrapperBehaviour>(callback.gameObject, "_targetObject", callback.gameObject, "_targetType", new TypeReferences.ClassTypeReference(typeof(SendReportBehaviour)), "_eventName", "Reported"));
			Add<PlayRandomAnimationOnManeuverDetectedBehaviour>(go, "_animationController", controller, "_animationManifest", provider, "_manifestCategory", "Sad",
				"_maneuverDetectors", new Cars.Driving.ManeuverDetectors.AbstractManeuverDetectorBehaviour[] { bump });
			Add<PlayRandomAnimationOnCapacitiveTouchResponseBehaviour>(go, "_toyAdapter", car, "_animationController", controller, "_manifestProvider", provider, "_enableCapTouch", true,
				"_animationData", Items(typeof(PlayRandomAnimationOnCapacitiveTouchResponseBehaviour), "CapTouchAnimationData", new object[] { "_touchLocation", Sytavan.CapacitiveTouchLocation.Roof, "_manifestCategory", "Idle" }));
			Add<ExecuteAudioClipOnReportedBehaviour>(go, "_toyAdapter", car, "_monitor", button, "_startingSector", (ushort)40);
			var lamp = Add<Animator>(go);
			Add<SetBoolOnStartBehaviour>(go, "_animator", lamp);
			// The mark comes before activation so that the animation at start is counted.
			var mark = CoreStub.Count;
			go.SetActive(true);
			EngineLoop.Frames(2);
			Console.WriteLine("at start");
			SdkJobs.Settle(mark);
			// Prints the step, notes the message count, acts, and then settles only the messages
			// from that point.
			Action<string, Action> step = (what, act) =>
			{
				Console.WriteLine(what);
				var from = CoreStub.Count;
				act();
				SdkJobs.Settle(from);
			};
			step("the button", () => button.SendReport());
			step("a callback", () => callback.SendReport());
			car.EnableCollisionDetection();
			step("a bump", () => CoreStub.Push("collision"));
			step("a touch on the roof", () => CoreStub.Push("captouch", "roof"));
			// Five animation commands are expected: at start, the button (Happy), the callback and
			// the bump (Sad), and the roof touch (Idle). The first and the last therefore carry id
			// 31. The button also plays audio through ExecuteAudioClipOnReportedBehaviour.
			var sent = CoreStub.Received(mark).Where(t => t.StartsWith("c:execanimationprofile")).ToList();
			return sent.Count == 5 && sent[0].Contains("id=31;") && sent[4].Contains("id=31;") && lamp.GetBool("on")
				&& CoreStub.Received(mark).Any(t => t.StartsWith("c:playaudiofile")) ? 0 : 1;
		}

		public static int Pack(string[] args)
		{
			SdkJobs.StartScene();
			var source = Path.Combine(Application.temporaryCachePath, "studio-animations");
			Directory.CreateDirectory(source);
			foreach (var name in new[] { "wave", "honk", "spin" })
				File.WriteAllBytes(Path.Combine(source, name + ".bin"), System.Text.Encoding.ASCII.GetBytes(name + " frames"));
			// The final count of 2 after one removal means three animations were packed. So
			// neither notes.txt nor the second add of wave.bin ends up in the pack.
			File.WriteAllText(Path.Combine(source, "notes.txt"), "not an animation");
			var packer = new RobotAnimationPacker();
			packer.AddAnimationsFromDirectory(source);
			Console.WriteLine("packed {0} animations; adding wave again: {1}", packer.AnimationCount, packer.AddAnimationFile(Path.Combine(source, "wave.bin")));
			for (var i = 0; i < packer.AnimationCount; i++)
			{
				// Each key is the file name without its extension, the bundle id is 40 + i, and
				// each animation gets Studio at category index 0 and Draft at index 1.
				packer.SetKey(i, Path.GetFileNameWithoutExtension(packer.GetAnimationFilename(i)));
				packer.SetBundleId(i, 40 + i);
				packer.AddCategory(i, "Studio");
				packer.AddCategory(i, "Draft");
			}
			// Replaces animation 0's Draft with Greeting, drops Draft from animation 1, and
			// removes the third animation, which leaves both remaining animations in Studio.
			packer.SetCategory(0, 1, "Greeting");
			packer.RemoveCategory(1, 1);
			packer.RemoveAnimation(2);
			var pack = Path.Combine(Application.temporaryCachePath, "pack", "Animations.pack");
			Directory.CreateDirectory(Path.GetDirectoryName(pack));
			packer.SaveAnimationPack(pack);
			// Saving the pack also writes AnimationDataMap.txt beside it.
			Console.WriteLine("data map:\n" + File.ReadAllText(Path.Combine(Path.GetDirectoryName(pack), "AnimationDataMap.txt")).TrimEnd());
			var loaded = new RobotAnimationPacker();
			loaded.LoadAnimationPack(pack);
			for (var i = 0; i < loaded.AnimationCount; i++)
				Console.WriteLine("{0}: bundle {1}, {2}", loaded.GetKey(i), loaded.GetBundleId((ushort)i), string.Join(", ", loaded.GetCategories(i)));
			var unpacked = Path.Combine(Application.temporaryCachePath, "unpacked");
			// The return value reports whether the unpacked files pass their check, and true is
			// expected.
			var verified = loaded.UnPack(unpacked);
			Console.WriteLine("unpacked and checked: {0} ({1})", verified, string.Join(", ", Directory.GetFiles(unpacked).Select(Path.GetFileName).OrderBy(f => f)));
			File.WriteAllText(Path.Combine(unpacked, loaded.GetAnimationFilename(1)), "changed frames");
			// Unpacking again without overwriting leaves the changed file in place, so the check
			// is expected to fail.
			var changedVerified = loaded.UnPack(unpacked, false);
			Console.WriteLine("{0} changed on the phone, unpacked again without overwriting, checked: {1}", loaded.GetAnimationFilename(1), changedVerified);
			SaveManifest(loaded);
			var go = Inactive("Studio");
			var provider = Provider(go, "Greeting", "Studio");
			go.SetActive(true);
			Console.WriteLine("greetings in the manifest: " + string.Join(", ", provider.GetAnimationsByCategory("Greeting").Select(a => a.Key)));
			// The first file was not touched, so it must still end with " frames".
			return verified && !changedVerified && loaded.AnimationCount == 2 && provider.GetAnimationsByCategory("Studio").Count == 2
				&& File.ReadAllText(Path.Combine(unpacked, loaded.GetAnimationFilename(0))).EndsWith(" frames") ? 0 : 1;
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
			// Each behaviour plays its category when its own report triggers the game event. The
			// manager links both to the provider.
			var cheer = Add<GameEventToyAnimationBehaviour>(go, "_toyAdapter", car, "_event", new AbstractGameEventBehaviour[] { Add<TriggerGameEventOnReported>(go, "_monitors", new AbstractMonitorBehaviour[] { win }) },
				"_manifestCategory", "Happy");
			var sulk = Add<GameEventToyAnimationBehaviour>(go, "_toyAdapter", car, "_event", new AbstractGameEventBehaviour[] { Add<TriggerGameEventOnReported>(go, "_monitors", new AbstractMonitorBehaviour[] { lose }) },
				"_manifestCategory", "Sad");
			Add<GameEventToyAnimationManagerBehaviour>(go, "_manifestProvider", provider, "_animations", new[] { cheer, sulk });
			go.SetActive(true);
			EngineLoop.Frame();
			// The mark comes after setup, so only the reactions to the reports are counted.
			var mark = CoreStub.Count;
			Console.WriteLine("a win, and a loss while the car still cheers");
			// The loss arrives while the cheer is still playing and is expected to be dropped, so
			// only two commands are sent.
			win.SendReport();
			lose.SendReport();
			EngineLoop.Frames(3);
			Console.WriteLine("a loss");
			lose.SendReport();
			var sent = SdkJobs.Settle(mark).Where(t => t.StartsWith("c:execanimationprofile")).ToList();
			// The first command is a random Happy bundle, either 11 or 12. The second is the only
			// Sad bundle, 21.
			return sent.Count == 2 && (sent[0].Contains("id=11;") || sent[0].Contains("id=12;")) && sent[1].Contains("id=21;") ? 0 : 1;
		}
	}
}
