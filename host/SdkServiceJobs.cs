/*
 * Runs jobs for the SDK's services beside the toys: firmware updates, audio uploads to the car and
 * a Force Band, Bluetooth status and analytics. Each job connects through SdkJobs, writes the
 * files it needs into the run's cache folder with WriteFile, and attaches SdkJobs.Listen to the
 * service before starting it. It then runs frames and judges the logged events by their name
 * prefix or by the last entry. CoreStub settings such as bluetooth tie the simulated phone and car
 * to what the service sees.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Firmware;
using Sytavan;
using Sytavan.Platform.Warehouse;
using UnityEngine;

namespace Host
{
	/// <summary>The toy SDK's services beside the toys: firmware updates, audio uploads, the phone's
	/// Bluetooth and the analytics records.</summary>
	public static class SdkServiceJobs
	{
		public static IEnumerable<Job> All
		{
			get
			{
				yield return new Job("firmware", "update the car's firmware; it fails with Bluetooth off and retries once it is on", UpdateFirmware);
				yield return new Job("fbversion", "read a Force Band's firmware version", ForceBandVersion);
				yield return new Job("audioupload", "the car's audio image: its info, a manifest upload with progress, a failed one", AudioUpload);
				yield return new Job("fbaudio", "send a Force Band the sound files its CSV manifest lists, one after another", ForceBandAudio);
				yield return new Job("bluetooth", "ask whether the phone's Bluetooth is on", Bluetooth);
				yield return new Job("stats", "record analytics: the product profile, logged events and nested modes", RecordStats);
			}
		}

		/// <summary>A file with some bytes in the run's cache folder.</summary>
		public static string WriteFile(string name, string text)
		{
			// Overwrites any file of that name; the returned path is handed to the SDK, or the
			// file only needs to lie beside a manifest.
			var path = Path.Combine(Application.temporaryCachePath, name);
			File.WriteAllText(path, text);
			return path;
		}

		public static int UpdateFirmware(string[] args)
		{
			var car = SdkJobs.ConnectCar();
			if (car == null)
				return SdkJobs.Fail("no car connected");
			var updater = new FirmwareUpdater(car) { CachedFirmwareFilepath = WriteFile("nordic-3.13.bin", "firmware 3.13") };
			var events = SdkJobs.Listen(updater);
			Console.WriteLine("the phone's Bluetooth goes off as the update starts");
			// Bluetooth is off as the update starts, so exactly one FirmwareUpdateFailed is
			// expected; after it is on again and the status is requested, the last event must be
			// FirmwareUpdateComplete.
			CoreStub.Set("bluetooth", "off");
			updater.StartFirmwareUpdate();
			EngineLoop.Frames(3);
			Console.WriteLine("Bluetooth is on again; the app asks for its state");
			CoreStub.Set("bluetooth", "on");
			BluetoothStatusProvider.RequestBluetoothStatus();
			EngineLoop.Frames(3);
			Console.WriteLine("car's firmware check: " + CoreStub.Get("firmwarecrc"));
			return events.Count(e => e.StartsWith("FirmwareUpdateFailed")) == 1 && events.Last().StartsWith("FirmwareUpdateComplete") ? 0 : 1;
		}

		public static int ForceBandVersion(string[] args)
		{
			// The name is given so the simulated toy passes the FB- filter; the version read must
			// equal CoreStub's nordicversion value.
			var band = SdkJobs.ConnectToy("FB-", "FB-00C4");
			if (band == null)
				return SdkJobs.Fail("no band connected");
			var provider = new ForceBandFirmwareVersionProvider(band);
			string version = null;
			provider.ToyFirmwareReceived += (s, e) => version = e.FirmwareVersion;
			provider.RequestToyFirmware(band);
			EngineLoop.Frames(3);
			Console.WriteLine("firmware version: " + version);
			return version == CoreStub.Get("nordicversion") ? 0 : 1;
		}

		public static int AudioUpload(string[] args)
		{
			var car = SdkJobs.ConnectCar();
			if (car == null)
				return SdkJobs.Fail("no car connected");
			// The using block disposes the manager even when a check below fails.
			using (var audio = new AudioManager(car))
			{
				var events = SdkJobs.Listen(audio);
				audio.getInfo();
				EngineLoop.Frames(2);
				// A header line and three rows of file name and starting sector; the job passes
				// when one upload completed and the last event, from the missing manifest, is a
				// failure.
				var manifest = WriteFile("audio-manifest.csv", "Filename,Starting Sector\nhello.bin,0\nhonk.bin,40\nvroom.bin,96\n");
				audio.uploadManifest(manifest, "all", AudioLanguage.English, 7, true);
				EngineLoop.Frames(2);
				audio.getInfo();
				EngineLoop.Frames(2);
				Console.WriteLine("a manifest that is not there");
				audio.uploadManifest(Path.Combine(Application.temporaryCachePath, "missing.csv"), "all", AudioLanguage.English, 8, true);
				EngineLoop.Frames(2);
				return events.Count(e => e.StartsWith("AudioUploadComplete")) == 1 && events.Last().StartsWith("AudioUploadFailed") ? 0 : 1;
			}
		}

		public static int ForceBandAudio(string[] args)
		{
			var band = SdkJobs.ConnectToy("FB-", "FB-00C4") as ForceBandToy;
			if (band == null)
				return SdkJobs.Fail("no band connected");
			// Two rows, at sectors 0 and 64; the data files go into the cache folder, which is
			// also passed to the uploader, and the job needs AudioUploadComplete last and
			// something stored for sector 64.
			var manifest = WriteFile("band-manifest.csv", "Filename,Starting Sector\nblaster.wav,0\nsaber.wav,64\n");
			WriteFile("blaster.bin", "pew");
			WriteFile("saber.bin", "vmmm");
			var uploader = new ForceBandAudioUploader(band);
			var events = SdkJobs.Listen(uploader);
			var mark = CoreStub.Count;
			uploader.UploadManifestPatch(manifest, Application.temporaryCachePath);
			EngineLoop.Frames(4);
			SdkJobs.Settle(mark);
			Console.WriteLine("sectors written: 0 = {0}, 64 = {1}", CoreStub.Get("sector.0"), CoreStub.Get("sector.64"));
			return events.Last().StartsWith("AudioUploadComplete") && CoreStub.Get("sector.64") != "" ? 0 : 1;
		}

		public static int Bluetooth(string[] args)
		{
			SdkJobs.StartScene();
			Sytavan.Bridge.NativeBridge.Init();
			var answers = new List<bool>();
			EventHandler<BluetoothStatusEventArgs> onStatus = (s, e) => { answers.Add(e.BluetoothEnabled); Console.WriteLine("Bluetooth on: " + e.BluetoothEnabled); };
			BluetoothStatusProvider.BluetoothStatusUpdated += onStatus;
			try
			{
				BluetoothStatusProvider.RequestBluetoothStatus();
				EngineLoop.Frames(2);
				Console.WriteLine("the phone's Bluetooth is turned off");
				CoreStub.Set("bluetooth", "off");
				BluetoothStatusProvider.RequestBluetoothStatus();
				EngineLoop.Frames(2);
			}
			finally
			{
				BluetoothStatusProvider.BluetoothStatusUpdated -= onStatus;
			}
			// One answer per request, in order: true while Bluetooth is on, false after it is
			// turned off.
			return answers.SequenceEqual(new[] { true, false }) ? 0 : 1;
		}

		public static int RecordStats(string[] args)
		{
			var car = SdkJobs.ConnectCar();
			if (car == null)
				return SdkJobs.Fail("no car connected");
			// Init takes the profiler first; its values fill batch.Product, printed below.
			Stats.Init(new CarProfiler());
			var drives = Stats.Register<BaseEvent>("Drives");
			var race = Stats.Transition<EventArgs, EventArgs>("Race");
			// One Drives event outside any mode, then one between Race's Enter and Exit; the job
			// expects two logged events, the second with Race as its parent mode, and the batch
			// marked dirty.
			drives(null, new BaseEvent());
			race.Enter(null, EventArgs.Empty);
			drives(null, new BaseEvent());
			race.Exit(null, EventArgs.Empty);
			var batch = Stats.batch;
			foreach (var list in batch.Events)
				Console.WriteLine("{0}: {1} event(s), in modes {2}", list.Name, list.Events.Count, string.Join(", ", list.Events.Select(e => Mode(batch, e.ParentID))));
			foreach (var transition in batch.Transitions)
				Console.WriteLine("mode {0} under {1}", transition.Mode, Mode(batch, transition.ParentID));
			var product = batch.Product;
			Console.WriteLine("product {0} model {1}, app {2} {3}", product.MACAddress, product.Model, product.App.Name, product.App.Version);
			var logged = batch.Events.First(l => l.Name == "Drives").Events;
			return logged.Count == 2 && Mode(batch, logged[1].ParentID) == "Race" && batch.Dirty ? 0 : 1;
		}

		/// <summary>
		/// Finds the transition whose ID equals the parent ID; an ID with no match gives "none".
		/// </summary>
		private static string Mode(Batch batch, string id)
		{
			var transition = batch.Transitions.FirstOrDefault(t => t.ID == id);
			return transition == null ? "none" : transition.Mode;
		}

		/// <summary>The app's description of the product, from the simulated car's values.</summary>
		private class CarProfiler : Profiler
		{
			protected override string getMACAddress() { return CoreStub.Get("macaddress"); }
			/// <summary>
			/// Model and stats ID are stored as text in CoreStub and parsed, so int.Parse throws if
			/// they are not whole numbers; chassis and SKU are fixed.
			/// </summary>
			protected override int getModel() { return int.Parse(CoreStub.Get("model")); }
			protected override int getChassis() { return 1; }
			protected override Stats.ID getStatsID() { return (Stats.ID)int.Parse(CoreStub.Get("statsid")); }
			protected override string getSKU() { return "LMQ"; }
			protected override string getSerialNumber() { return CoreStub.Get("address"); }
			protected override Artifact getApp() { return new Artifact(Application.identifier, Application.version); }
		}
	}
}
