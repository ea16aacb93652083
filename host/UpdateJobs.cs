/*
 * Registers five runnable jobs that drive the car's update code against a simulated car whose
 * state lives in CoreStub keys, pumping the engine through EngineLoop until an event sets a local
 * flag or a time limit passes. Downloaded builds a scene whose content has been published and
 * fetched. Strategy creates an update strategy on an inactive object, sets its private fields, and
 * only then activates it. Run starts that strategy and waits for UpdateComplete, and Reconnect
 * connects again and waits for version collection. Each job prints what it sees and returns 0 when
 * all its checks hold, otherwise 1.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Cars.Connection.Strategies;
using Cars.ModulePresentations.SceneModules;
using Cars.ToyUpdate;
using Cars.ToyData.Updaters;
using Cars.ToyUpdate.Strategies;
using UnityEngine;
using static Host.SceneBuilder;

namespace Host
{
	/// <summary>Updates of the car (Cars.ToyUpdate): its firmware, animations and voice, each
	/// written in an upload session, and the update flow that checks for them after connecting.</summary>
	public static class UpdateJobs
	{
		/// <summary>
		/// Each Job pairs a command name with its description and entry point; the iterator builds
		/// fresh Job objects on every enumeration.
		/// </summary>
		public static IEnumerable<Job> All
		{
			get
			{
				yield return new Job("uploadsession", "write an image to the car: put it away, pause the bridge, write, resume", UploadSession);
				yield return new Job("firmwareupdate", "update the car's Nordic and ST firmware from the downloaded images", FirmwareUpdate);
				yield return new Job("animupdate", "update the car's animations; again when only its flag asks", AnimationUpdate);
				yield return new Job("audioupdate", "the car's voice: merge the downloaded parts, check, unzip, then write it over the car's Wi-Fi from its last block", AudioUpdate);
				yield return new Job("updates", "after connecting: check for updates offline, fetch when back online, apply each update, reconnect, done; a later drop", Updates);
			}
		}

		/// <summary>One upload session: what the updater tells, and how it ended.</summary>
		public static string Session(string nordicPath = null, string stPath = null)
		{
			// Empty means that no end event has arrived. RunUntil stops at UpdateComplete, at
			// UpdateFailed or after 10 seconds. A timeout is printed as still waiting and returned
			// as the empty string, which never equals "complete" or "failed".
			var outcome = "";
			using (var updater = new ToyUpdater())
			{
				// All handlers are attached before StartUpload, so events raised as soon as the
				// upload begins are still seen; {0:P0} prints a fraction such as 0.25 as a whole
				// percent.
				updater.ProgressUpdated += (s, e) => ConnectionJobs.Print(string.Format("written {0:P0}", e.Value));
				updater.BluetoothStatusChanged += (s, e) => ConnectionJobs.Print("Bluetooth on: " + e.Enabled);
				updater.UpdateComplete += (s, e) => outcome = "complete";
				updater.UpdateFailed += (s, e) => outcome = "failed";
				updater.StartUpload(nordicPath, stPath);
				EngineLoop.RunUntil(() => outcome != "", 10f);
			}
			Console.WriteLine("upload " + (outcome == "" ? "still waiting" : outcome));
			return outcome;
		}

		/// <summary>
		/// The three writes run in a fixed order, and each relies on the state left by the one
		/// before. First the ST image goes to the connected car. Then the Nordic image is written
		/// after the car is put away. Last, the Nordic image is written again with the phone's
		/// Bluetooth off.
		/// </summary>
		public static int UploadSession(string[] args)
		{
			var car = ConnectionJobs.BuildApp();
			ConnectionJobs.Connect(car);
			Console.WriteLine("the car {0} is connected; its ST firmware is written", car.Name);
			// Only the ST path is passed here; the Nordic path stays null.
			var first = Session(null, SdkServiceJobs.WriteFile("Firmware_ST.bin", "version=1.8.150\nst"));
			Console.WriteLine("the car's ST firmware now: " + CoreStub.Get("stversion"));
			Console.WriteLine("the bridge is back: the car connects again");
			var back = ConnectionJobs.Connect(car);
			Console.WriteLine("  connected: " + back);
			Console.WriteLine("the app puts the car away; its Nordic firmware is written to the car last connected");
			car.Disconnect();
			// Three frames let the disconnect be processed before the next session starts.
			EngineLoop.Frames(3);
			var second = Session(SdkServiceJobs.WriteFile("Firmware_Nordic.bin", "version=2.180\nnordic"));
			Console.WriteLine("the car's Nordic firmware now: " + CoreStub.Get("nordicversion"));
			Console.WriteLine("the phone's Bluetooth is off: the write fails");
			// The switch lives in CoreStub and is never turned back on in this job.
			CoreStub.Set("bluetooth", "off");
			var third = Session(SdkServiceJobs.WriteFile("Firmware_Nordic.bin", "version=2.181\nnordic"));
			// The job passes only when the third write fails and the Nordic version is still
			// 2.180, the value from the second write, so the failed 2.181 image changed nothing.
			return first == "complete" && back && second == "complete" && third == "failed" && CoreStub.Get("nordicversion") == "2.180" ? 0 : 1;
		}

		/// <summary>The scene after the content is downloaded, with the car on its charger.</summary>
		public static ContentJobs.UpdateScene Downloaded(string nordic, string st, string flags, uint animationVersion = 77)
		{
			// The arguments to Build after Service come in key, value pairs that set the simulated
			// car's state: its versions, its pending update flags and a charging battery.
			ContentJobs.Service();
			var scene = ContentJobs.Build("nordicversion", nordic, "stversion", st, "pendingupdates", flags, "batterystate", "charging");
			// Animations are published at animationVersion, which defaults to 77, and the voice is
			// published for the car's own language.
			ContentJobs.PublishAll(animationVersion);
			ContentJobs.PublishVoice(scene.Data.ToyLanguage, 1234);
			var done = false;
			// The handler is attached before FetchAndDownload is called so that a quick completion
			// is not missed; the wait gives up after 30 seconds.
			scene.FetchAndDownload.Completed += (s, e) => done = true;
			scene.FetchAndDownload.FetchAndDownload();
			EngineLoop.RunUntil(() => done, 30f);
			// The battery state is requested, and three frames pass, so the printed PluggedIn
			// value reflects the charging state set above.
			scene.Car.RequestBatteryState();
			EngineLoop.Frames(3);
			Console.WriteLine("content downloaded: {0}; the car is on its charger: {1}", done, scene.Plugin.PluggedIn);
			return scene;
		}

		/// <summary>A strategy as the connection scene holds it; its events are printed.</summary>
		public static T Strategy<T>(ContentJobs.UpdateScene scene, params object[] fields) where T : AbstractUpdateStrategy
		{
			// The object is built inactive so that every private field is in place before the
			// components' enable-time code runs; SetActive(true) comes only after the fields are
			// set.
			var go = Inactive(typeof(T).Name);
			var factory = Add<ToyNotificationSceneModuleFactoryBehaviour>(go, "_sceneName", "ToyNotification");
			var strategy = Add<T>(go, "_toyData", scene.Data, "_connectionEvent", scene.ConnectionEvent, "_pluginStateBehaviour", scene.Plugin,
				"_toyNotificationModuleFactory", factory, "_assetManager", scene.Assets);
			// Extra fields come in name, value pairs, for example ("_imageUtil", util) in
			// AudioUpdate.
			for (var i = 0; i < fields.Length; i += 2)
				Set(strategy, (string)fields[i], fields[i + 1]);
			go.SetActive(true);
			strategy.UpdateStateChanged += (s, e) => ConnectionJobs.Print("updating: " + e.UpdateType);
			strategy.ProgressUpdated += (s, e) => ConnectionJobs.Print(string.Format("progress {0:P0}", e.Value));
			return strategy;
		}

		/// <summary>Runs a strategy until it says it is complete.</summary>
		public static bool Run(AbstractUpdateStrategy strategy, float seconds = 60f)
		{
			// The handler is attached before StartUpdate, and false is returned when the limit (60
			// seconds by default) passes first.
			var complete = false;
			strategy.UpdateComplete += (s, e) => complete = true;
			strategy.StartUpdate();
			EngineLoop.RunUntil(() => complete, seconds);
			Console.WriteLine("update complete: " + complete);
			return complete;
		}

		/// <summary>The car reports on its own the last audio block it holds, and its header CRC.</summary>
		public static void ReportLastAudioBlock()
		{
			// The message is built from the current lastfile and audioheadercrc keys and pushed as
			// text, as if the car had sent it unasked.
			CoreStub.Push("text", "r:reportlastintactfile(lastfile=" + CoreStub.Get("lastfile") + ";crc=" + CoreStub.Get("audioheadercrc") + ";)");
		}

		/// <summary>Connects the car again after an update and collects its data.</summary>
		public static void Reconnect(ContentJobs.UpdateScene scene)
		{
			var collected = false;
			scene.Data.VersionsCollected += (s, e) => collected = true;
			ConnectionJobs.Connect(scene.Car);
			// After connecting, version collection is started explicitly, and the method waits up
			// to 20 seconds for VersionsCollected before printing the versions and update flags.
			scene.Data.StartVersionCollection(true);
			EngineLoop.RunUntil(() => collected, 20f);
			Console.WriteLine("the car again: Nordic {0}, ST {1}, animations {2}, update flags: Nordic {3}, ST {4}, animations {5}", scene.Data.NordicVersion,
				scene.Data.StVersion, scene.Data.AnimationVersion, scene.Data.NordicUpdateFlagSet, scene.Data.StUpdateFlagSet, scene.Data.AnimationUpdateFlagSet);
		}

		public static int FirmwareUpdate(string[] args)
		{
			// The car starts on Nordic 2.175 and ST 1.8.140 with no pending flags. Passing needs a
			// completed update, no update required after reconnecting, and an ST minor read back
			// as 150 where it was 140.
			var scene = Downloaded("2.175", "1.8.140", "none");
			var strategy = Strategy<FirmwareUpdateStrategy>(scene);
			Console.WriteLine("update required: {0}, critical: {1}", strategy.IsUpdateRequired(), strategy.IsUpdateCritical());
			var complete = Run(strategy);
			Reconnect(scene);
			Console.WriteLine("update required now: " + strategy.IsUpdateRequired());
			return complete && !strategy.IsUpdateRequired() && scene.Data.StVersion.Minor == 150 ? 0 : 1;
		}

		public static int AnimationUpdate(string[] args)
		{
			// The firmware here matches the UploadSession results, so only the animations differ.
			var scene = Downloaded("2.180", "1.8.150", "none");
			var strategy = Strategy<AnimationUpdateStrategy>(scene);
			Console.WriteLine("update required: " + strategy.IsUpdateRequired());
			var first = Run(strategy);
			Reconnect(scene);
			// This prints whether the downloaded AnimationData asset is still present after the
			// update.
			Console.WriteLine("update required now: {0}; downloaded animation files left: {1}", strategy.IsUpdateRequired(), scene.Assets.AssetData("AnimationData") != null);
			Console.WriteLine("the car asks for its animations again, though they are current");
			// This is the flag-only case. The car asks for animations through pendingupdates, then
			// reconnects and downloads again. The second run must clear the flag to "none" and
			// leave AnimationVersion at the published 77.
			CoreStub.Set("pendingupdates", "animations");
			scene.Car.Disconnect();
			EngineLoop.Frames(3);
			Reconnect(scene);
			var downloaded = false;
			scene.FetchAndDownload.Completed += (s, e) => downloaded = true;
			scene.FetchAndDownload.FetchAndDownload();
			EngineLoop.RunUntil(() => downloaded, 30f);
			Console.WriteLine("update required: " + strategy.IsUpdateRequired());
			var second = Run(strategy, 20f);
			Console.WriteLine("the car's pending updates now: " + CoreStub.Get("pendingupdates"));
			return first && second && scene.Data.AnimationVersion == 77 && CoreStub.Get("pendingupdates") == "none" ? 0 : 1;
		}
	
		public static int Updates(string[] args)
		{
			ContentJobs.Service();
			// The job starts offline, with nothing downloaded and the car on Nordic 2.175 and
			// charging.
			ContentJobs.Online(false);
			var scene = ContentJobs.Build("nordicversion", "2.175", "batterystate", "charging");
			ContentJobs.PublishAll(77);
			ContentJobs.PublishVoice("English", 1234);
			scene.Car.RequestBatteryState();
			var go = Inactive("Updates");
			// The strategies are listed firmware first, then animation, and are handed to the
			// UpdateManager in that order.
			var strategies = new AbstractUpdateStrategy[] { Strategy<FirmwareUpdateStrategy>(scene), Strategy<AnimationUpdateStrategy>(scene) };
			var manager = Add<UpdateManager>(go, "_connectionStrategy", Add<ClosestToyConnectionStrategy>(go), "_toyData", scene.Data, "_fetchDownload", scene.FetchAndDownload,
				"_updateStrategies", strategies, "_connectionEvent", scene.ConnectionEvent, "_supportedLanguageData", scene.Languages);
			Add<Analytics.SytavanStats.LogLMQCarDataOnUpdateCompleteBehaviour>(go, "_flurryContainer", Add<Analytics.SytavanStats.FlurryContainerBehavior>(go), "_updateManager", manager,
				"_toyDataVersionProvider", scene.Data);
			go.SetActive(true);
			var events = new List<string>();
			// Every manager event is both recorded in order and printed; the checks below search
			// this list.
			Action<string> tell = e => { events.Add(e); ConnectionJobs.Print(e); };
			manager.LookingForToys += (s, e) => tell("looking for the car");
			manager.ToyDisconnected += (s, e) => tell("car disconnected");
			manager.CheckingForUpdates += (s, e) => tell("checking for updates");
			manager.CriticalUpdatesRequired += (s, e) => tell("critical updates need the network");
			manager.ActiveUpdateStateChanged += (s, e) => tell("updating " + e.UpdateType);
			manager.UpdatesComplete += (s, e) => tell("updates complete");
			Console.WriteLine("offline, nothing downloaded yet; the update process starts");
			EngineLoop.Frames(3);
			manager.StartUpdateProcess();
			// Fifteen offline seconds let the manager report that critical updates need the
			// network before the network returns.
			EngineLoop.RunFor(15f);
			Console.WriteLine("the network is back");
			ContentJobs.Online(true);
			EngineLoop.RunUntil(() => events.Contains("updates complete"), 120f);
			Console.WriteLine("state {0}; the car: Nordic {1}, ST {2}, animations {3}", manager.State, CoreStub.Get("nordicversion"), CoreStub.Get("stversion"), CoreStub.Get("animationcrc"));
			// This is the count after the first completion, so later counting only covers the
			// drops.
			var done = events.Count;
			for (var drop = 1; drop <= 2; drop++)
			{
				Console.WriteLine("the car drives out of range and back ({0})", drop);
				// Each pass pushes a drop to the simulated car and runs 25 seconds for the manager
				// to reconnect and finish again.
				CoreStub.Push("drop");
				EngineLoop.RunFor(25f);
			}
			// Only "updates complete" entries after index done are counted; passing needs exactly
			// 2, one per drop.
			var again = events.GetRange(done, events.Count - done).FindAll(e => e == "updates complete").Count;
			return events.Contains("critical updates need the network") && manager.State == UpdateManager.UpdateManagerState.Complete && again == 2 ? 0 : 1;
		}
	
		public static int AudioUpdate(string[] args)
		{
			// Firmware is current and the pending flag is "audio", so only the voice differs.
			var scene = Downloaded("2.180", "1.8.150", "audio");
			// The image util is added to the scene root and shares the scene's asset manager,
			// where the downloaded parts are looked up.
			var util = Add<ToyAudioImageUtil>(scene.Root, "_assetManager", scene.Assets);
			var processed = "";
			util.AudioProcessingComplete += (s, e) => processed = "complete";
			util.AudioProcessingFailed += (s, e) => processed = "failed";
			Console.WriteLine("the voice's parts in the lookup: {0}", scene.Assets.AssetData("AudioImage01") != null);
			util.StartCoroutine(util.ProcessImageFiles(scene.Data.PendingLanguage));
			EngineLoop.RunUntil(() => processed != "", 10f);
			var image = scene.Assets.AssetData("AudioImage");
			// A missing merged image means no voice was found for the car's language, and the job
			// fails there.
			if (image == null)
				return SdkJobs.Fail("the car's language has no content: " + scene.Data.ToyLanguage);
			// The phone's persistent data path is replaced by "<phone>" in the printout.
			Console.WriteLine("processing {0}: {1}, matching: {2}; parts left in the lookup: {3}", processed, image.FilePath.Replace(Application.persistentDataPath, "<phone>"),
				image.DoesAssetExist(), scene.Assets.AssetData("AudioImage01") != null);
			// Processing must remove the parts from the lookup for the job to pass.
			var partsGone = scene.Assets.AssetData("AudioImage01") == null;
			// The last block and header CRC come from the merged image. At the end they must equal
			// the car's lastfile and audioheadercrc, compared as strings.
			var lastBlock = util.GetLastBlock(image.FilePath);
			var headerCrc = util.GenerateBlocksHeaderCRC(image.FilePath, lastBlock);
			Console.WriteLine("last sound at block {0}, header CRC {1}; the car's voice needs writing: {2}", lastBlock, headerCrc, scene.Data.PendingLanguage);
			var strategy = Strategy<ToyAudioUpdateStrategy>(scene, "_imageUtil", util);
			Console.WriteLine("update required: {0}; the phone is on the car's network {1}", strategy.IsUpdateRequired(), scene.Data.NetworkName);
			// CARS_WIFI_SSID holds the car's network name for the length of the update and is
			// cleared once it ends or times out.
			Environment.SetEnvironmentVariable("CARS_WIFI_SSID", scene.Data.NetworkName);
			var waited = false;
			// This records whether the strategy ever entered WaitingForInterrupt; passing needs it
			// never to have happened.
			strategy.UpdateStateChanged += (s, e) => waited |= e.UpdateType == UpdateState.WaitingForInterrupt;
			strategy.StartUpdate();
			EngineLoop.Frames(3);
			Console.WriteLine("the car reports the last audio block it holds");
			// The report comes three frames after StartUpdate, so the strategy is already running
			// when the car's answer arrives.
			ReportLastAudioBlock();
			var complete = false;
			strategy.UpdateComplete += (s, e) => complete = true;
			EngineLoop.RunUntil(() => complete, 30f);
			Environment.SetEnvironmentVariable("CARS_WIFI_SSID", null);
			Console.WriteLine("update complete: {0}; asked the user to join the car's network: {1}", complete, waited);
			Console.WriteLine("the car: Nordic {0}, last sound at block {1}, header CRC {2}; pending voice: '{3}'", CoreStub.Get("nordicversion"),
				CoreStub.Get("lastfile"), CoreStub.Get("audioheadercrc"), scene.Data.PendingLanguage);
			return complete && !waited && partsGone && CoreStub.Get("audioheadercrc") == headerCrc.ToString() && CoreStub.Get("lastfile") == lastBlock.ToString() ? 0 : 1;
		}
	}
}
