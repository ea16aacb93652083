/*
 * Runs the app's content fetch and download against a local folder that CARS_HOST_MAP maps the
 * service's host name to. Service empties that folder and the phone's persistent data. Publish,
 * PublishAll and PublishVoice fill the folder with bundle files and one manifest.json per bundle.
 * Build creates the connection scene with the car, its data, the fetchers, the fetch manager, the
 * downloader and the asset lookup, all sharing one fetcher array. Fetch checks which bundles are
 * still to download while some files already sit on the phone, and Download runs
 * fetch-and-download three times: fresh, with nothing new, and with the host map gone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Cars.App;
using Cars.Connection;
using Cars.ContentManagement;
using Cars.ContentManagement.Fetch;
using Cars.Sensors;
using Cars.ToyAdapter;
using Cars.ToyData;
using Sytavan.Platform.Content;
using UnityEngine;
using UnityEngine.Events;
using static Host.SceneBuilder;

namespace Host
{
	/// <summary>Content from the content service (Cars.ContentManagement): the manifests of the
	/// bundles, filtered against what is on disk and on the car, and their download.</summary>
	public static class ContentJobs
	{
		public const string ServiceHost = "content.sytavan.example";

		public static IEnumerable<Job> All
		{
			get
			{
				yield return new Job("contentfetch", "fetch the bundles' manifests and keep what still needs downloading", Fetch);
				yield return new Job("contentdownload", "download the bundles, keep the lookup of files on disk; offline, a network error", Download);
			}
		}

		/// <summary>The app's connection scene as the updates use it: the car, its data, the content
		/// fetchers, the downloader and the asset lookup.</summary>
		public sealed class UpdateScene
		{
			/// <summary>
			/// Build fills these fields so the jobs can reach the scene's parts; Car comes from
			/// ConnectionJobs.BuildApp.
			/// </summary>
			public LMQToyAdapterContainerBehaviour Car;
			public GameObject Root;
			public ToyDataVersionProviderBehaviourContainer Data;
			public ToyConnectionEvent ConnectionEvent;
			public ToyPluginStateBehaviour Plugin;
			public AbstractBundleFetchBehaviour[] Fetchers;
			public ContentBundleFetchManager FetchManager;
			public ContentBundleDownloadBehaviour Downloader;
			public ContentAssetManager Assets;
			public ContentFetchAndDownload FetchAndDownload;
			public SupportedLanguageScriptableObject Languages;
		}

		/// <summary>The content service stand-in: a folder laid out as the service serves it, with
		/// the service's host name mapped to it. Content an earlier run left on the phone goes.</summary>
		public static string Service()
		{
			// Both folders are deleted recursively, so nothing from an earlier run counts as
			// already downloaded. The map takes the form host=folder.
			var folder = ServiceFolder;
			foreach (var old in new[] { folder, Application.persistentDataPath })
				if (Directory.Exists(old))
					Directory.Delete(old, true);
			Directory.CreateDirectory(folder);
			Environment.SetEnvironmentVariable("CARS_HOST_MAP", ServiceHost + "=" + folder);
			return folder;
		}

		private static string ServiceFolder
		{
			get { return Path.Combine(Application.temporaryCachePath, "content-service"); }
		}

		/// <summary>The phone goes offline, or back online with the service's host leading to its
		/// folder again.</summary>
		public static void Online(bool online)
		{
			// Offline clears the map and marks the internet as not reachable; online restores the
			// map and clears that mark.
			Environment.SetEnvironmentVariable("CARS_HOST_MAP", online ? ServiceHost + "=" + ServiceFolder : null);
			Environment.SetEnvironmentVariable("CARS_INTERNET", online ? null : "NotReachable");
		}

		/// <summary>Publishes a bundle: each file (path, content as text or bytes, metadata as
		/// "Key=Value;...") and the manifest that lists them with their MD5.</summary>
		public static Bundle Publish(string bundleName, params object[] files)
		{
			// files comes in triples of path, content and metadata, so its length must be a
			// multiple of three. Content given as byte[] is written as is, and a string is written
			// as UTF-8. The MD5 is the lowercase hex of those bytes. Metadata such as
			// "Language=French;Animation Version=9" becomes two entries; empty pieces between
			// semicolons are skipped, and each piece needs an "=".
			var folder = Path.Combine(ServiceFolder, bundleName);
			var bundle = new Bundle { Name = bundleName };
			for (var i = 0; i < files.Length; i += 3)
			{
				var path = Path.Combine(folder, (string)files[i]);
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				var bytes = files[i + 1] as byte[] ?? System.Text.Encoding.UTF8.GetBytes((string)files[i + 1]);
				File.WriteAllBytes(path, bytes);
				var asset = new Asset { File = (string)files[i], MD5 = IO.Utils.IOUtils.GenerateMD5HashString(bytes).ToLowerInvariant() };
				foreach (var pair in ((string)files[i + 2]).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
					asset.Metadata.Add(new AssetMetadata { Key = pair.Split('=')[0], Value = pair.Split('=')[1] });
				bundle.Manifest.Assets.Add(asset);
			}
			// IncludeFields makes public fields serialize as well as properties.
			File.WriteAllText(Path.Combine(folder, "manifest.json"), JsonSerializer.Serialize(bundle, new JsonSerializerOptions { IncludeFields = true }));
			return bundle;
		}

		/// <summary>Builds the scene with the car connected (its protocol handshake done) and its data
		/// collected; the car takes the given values ("key", "value", ...) first.</summary>
		public static UpdateScene Build(params string[] car)
		{
			return Build(true, car);
		}

		/// <summary>The same scene; the car is connected only when asked.</summary>
		public static UpdateScene Build(bool connect, params string[] car)
		{
			// The caller's car values are set after these defaults, so a caller can override
			// stversion or handshake.
			var scene = new UpdateScene { Car = ConnectionJobs.BuildApp() };
			CoreStub.Set("stversion", "1.8.140");
			CoreStub.Set("handshake", "handshook");
			for (var i = 0; i < car.Length; i += 2)
				CoreStub.Set(car[i], car[i + 1]);
			var provider = Inactive("ToyData");
			// Activated on its own, before the scene root.
			Add<ToyDataVersionProviderBehaviour>(provider, "_lastResponseTimeout", 5f);
			provider.SetActive(true);
			var root = scene.Root = Inactive("ConnectionScene");
			scene.ConnectionEvent = Add<ToyConnectionEvent>(root, "_bluetoothDisconnectTimeoutSeconds", 2f, "OnToyConnected", new UnityEvent(),
				"OnToyDisconnected", new UnityEvent(), "OnBluetoothEnabled", new UnityEvent(), "OnBluetoothDisabled", new UnityEvent());
			scene.Data = Add<ToyDataVersionProviderBehaviourContainer>(root);
			scene.Plugin = Add<ToyPluginStateBehaviour>(root);
			scene.Languages = ScriptableObject.CreateInstance<SupportedLanguageScriptableObject>();
			// English and French, the two languages the published bundles carry.
			Set(scene.Languages, "_supportedLanguages", new[] { SystemLanguage.English, SystemLanguage.French });
			// The same array goes to the asset lookup and to ContentFetchAndDownload, so both work
			// from these five fetchers.
			scene.Fetchers = new AbstractBundleFetchBehaviour[]
			{
				Add<AnimationBundleFetchBehaviour>(root, "_toyDataProvider", scene.Data),
				Add<AppAudioBundleFetchBehaviour>(root, "_toyData", scene.Data, "_supportedLanguageData", scene.Languages),
				Add<ToyAudioBundleFetchBehaviour>(root, "_toyDataProvider", scene.Data),
				Add<ContentBundleFetchBehaviour>(root, "_bundleId", "LMQ_App"),
				Add<ContentBundleFetchBehaviour>(root, "_bundleId", "LMQ_Firmware")
			};
			scene.FetchManager = Add<ContentBundleFetchManager>(root);
			scene.Downloader = Add<ContentBundleDownloadBehaviour>(root);
			scene.Assets = Add<ContentAssetManager>(root, "_downloader", scene.Downloader, "_fetchBehaviours", scene.Fetchers);
			scene.FetchAndDownload = Add<ContentFetchAndDownload>(root, "_fetchManager", scene.FetchManager, "_fetchBehaviours", scene.Fetchers, "_downloader", scene.Downloader);
			root.SetActive(true);
			// Hooked before the first frame so the event cannot be missed. Without connect, the
			// scene returns after that frame. RunUntil waits at most 20 seconds, and the versions
			// are printed whether or not they arrived.
			var collected = false;
			scene.Data.VersionsCollected += (s, e) => collected = true;
			EngineLoop.Frame();
			if (!connect)
				return scene;
			ConnectionJobs.Connect(scene.Car);
			EngineLoop.RunUntil(() => collected, 20f);
			Console.WriteLine("car {0}: Nordic {1}, ST {2}, animations {3}, language {4}", scene.Data.ToyName, scene.Data.NordicVersion, scene.Data.StVersion, scene.Data.AnimationVersion, scene.Data.ToyLanguage);
			return scene;
		}

		/// <summary>The app's texts as the service holds them.</summary>
		public const string Sheet = "Key,Type,Desc,English [en]\nconnect_looking,Text,,Looking for your car\nconnect_checking,Text,,Checking for updates\n" +
			"connect_downloading,Text,,Downloading\nconnect_firmware,Text,,Updating the car\nconnect_animations,Text,,Updating animations\n" +
			"connect_audio_setup,Text,,Getting ready for the voice\nconnect_audio,Text,,Updating the voice\nconnect_disconnected,Text,,Car lost\n" +
			"connect_network,Text,,No network\nconnect_wifi_header,Text,,Join the car's Wi-Fi\nconnect_wifi_message,Text,,Join ##### with the password #####\n" +
			"gen_ok,Text,,OK\nconnect_open_settings,Text,,Open settings\nupdate_ready,Text,,Ready to drive\n";

		/// <summary>The bundles the service holds: the car's animations in two languages, the app's
		/// sounds for both phones in two languages, the app's texts and the car's firmware.</summary>
		public static void PublishAll(uint animationVersion)
		{
			// English animations carry the given version and French ones a fixed 9. The animation
			// manifest file has no metadata. The app sounds have an English bank for each phone
			// but only an Android French one.
			var version = "Language=English;Animation Version=" + animationVersion;
			Publish("LMQ_Animation", "English/AnimationData.bin", "version=" + animationVersion + "\nframes", version,
				"English/AnimationDataMap.bin", "map", version, "French/AnimationData.bin", "version=9\nimages", "Language=French;Animation Version=9",
				"French/AnimationDataMap.bin", "map", "Language=French;Animation Version=9", "AnimationManifest.bin", "manifest", "");
			Publish("LMQ_AppAudio", "Android/English_Soundbank.bnk", "bank en", "Language=English", "IOS/English_Soundbank.bnk", "bank en ios", "Language=English",
				"Android/French_Soundbank.bnk", "bank fr", "Language=French");
			Publish("LMQ_App", "LocalizationSheet.txt", Sheet, "", "AkEventLocalizationData.txt", "events", "");
			Publish("LMQ_Firmware", "Firmware_Nordic.bin", "version=2.180\nnordic", "Version=2.180", "Firmware_ST.bin", "version=1.8.150\nst", "Version=8.150",
				"Firmware_AudioNordic.bin", "version=3.172\naudio nordic", "Version=3.172");
		}

		/// <summary>The car's voice in a language: an audio image (its own header block, then two
		/// sounds, each starting a block with its 28-byte header), zipped and split in two parts; the
		/// first part carries the image's version, MD5s, header CRC and last block.</summary>
		public static byte[] PublishVoice(string language, uint version)
		{
			// The image is 2 × 131072 + 2000 = 264144 bytes. At offsets 131072 and 262144 the
			// first byte is the block number, 1 and 2, and bytes 8 to 11 hold 1000 in the
			// machine's byte order.
			const int block = 128 * 1024;
			var image = new byte[2 * block + 2000];
			foreach (var start in new[] { block, 2 * block })
			{
				BitConverter.GetBytes(1000u).CopyTo(image, start + 8);
				image[start] = (byte)(start / block);
			}
			// The archive is left open on the stream and disposed before ToArray, so its central
			// directory is written before the bytes are taken.
			var zipped = new MemoryStream();
			using (var zip = new System.IO.Compression.ZipArchive(zipped, System.IO.Compression.ZipArchiveMode.Create, true))
			using (var entry = zip.CreateEntry("AudioImage.bin").Open())
				entry.Write(image, 0, image.Length);
			var parts = zipped.ToArray();
			// The image is also written to a file, since ToyAudioImageUtil reads it from a path;
			// the util's GameObject is destroyed afterwards.
			var binPath = Path.Combine(Application.temporaryCachePath, "AudioImage.bin");
			File.WriteAllBytes(binPath, image);
			var util = new GameObject("ImageCheck").AddComponent<Cars.ToyUpdate.ToyAudioImageUtil>();
			var lastBlock = util.GetLastBlock(binPath);
			var meta = string.Format("Audio Image Version={0};ZipMD5={1};BinMD5={2};AudioHeaderCRC={3};LastAudioBlock={4}", version,
				IO.Utils.IOUtils.GenerateMD5HashString(parts).ToLowerInvariant(), IO.Utils.IOUtils.GenerateMD5HashString(image).ToLowerInvariant(),
				util.GenerateBlocksHeaderCRC(binPath, lastBlock), lastBlock);
			UnityEngine.Object.Destroy(util.gameObject);
			// With an odd length the second part gets the extra byte, so 9 bytes split into 4 and
			// 5. Only the first part carries the metadata.
			var half = parts.Length / 2;
			Publish("LMQ_ToyAudio_" + language, "AudioImage01.zip", parts.Take(half).ToArray(), meta, "AudioImage02.zip", parts.Skip(half).ToArray(), "");
			return image;
		}

		private static void PrintBundles(IEnumerable<Bundle> bundles)
		{
			foreach (var bundle in bundles)
				ConnectionJobs.Print(bundle.Name + ": " + string.Join(", ", bundle.Manifest.Assets.Select(a => a.File)));
		}

		/// <summary>
		/// The sheet placed on the phone is the same text as the published one, while the French
		/// animation file differs from its published copy. The job expects 5 bundles with 10 assets
		/// still to download, the sheet known to the lookup and the French folder removed.
		/// </summary>
		public static int Fetch(string[] args)
		{
			Service();
			var scene = Build();
			PublishAll(77);
			PublishVoice("English", 1234);
			Console.WriteLine("on the phone already: the app's texts, and French animations");
			var sheet = Path.Combine(Application.persistentDataPath, "LMQ_App", "LocalizationSheet.txt");
			Directory.CreateDirectory(Path.GetDirectoryName(sheet));
			File.WriteAllText(sheet, Sheet);
			var french = Path.Combine(Application.persistentDataPath, "LMQ_Animation", "French");
			Directory.CreateDirectory(french);
			File.WriteAllText(Path.Combine(french, "AnimationData.bin"), "old");
			List<Bundle> fetched = null;
			// ReceivedBundles holds the bundles still to download after filtering.
			scene.FetchManager.ContentFetchComplete += (s, e) => fetched = e.ReceivedBundles;
			scene.FetchManager.ContentBundleFetchComplete += (s, e) => ConnectionJobs.Print("a bundle's manifest is filtered");
			scene.FetchManager.ContentBundleFetchFailed += (s, e) => ConnectionJobs.Print("a manifest could not be fetched");
			Console.WriteLine("fetching");
			scene.FetchManager.StartFetch(scene.Fetchers);
			// Gives up after 30 seconds; if fetched is still null the job returns 1.
			EngineLoop.RunUntil(() => fetched != null, 30f);
			if (fetched == null)
				return 1;
			Console.WriteLine("still to download:");
			PrintBundles(fetched);
			var sheetKnown = scene.Assets.AssetData("LocalizationSheet") != null;
			Console.WriteLine("the texts on the phone are in the lookup: {0}; French animations left on the phone: {1}; pending voice: {2}",
				sheetKnown, Directory.Exists(french), scene.Data.PendingLanguage);
			return fetched.Count == 5 && fetched.Sum(b => b.Manifest.Assets.Count) == 10 && sheetKnown && !Directory.Exists(french) ? 0 : 1;
		}

		public static int Download(string[] args)
		{
			Service();
			var scene = Build();
			PublishAll(77);
			// Published in the car's own language so the voice fetcher finds a bundle for it.
			PublishVoice(scene.Data.ToyLanguage, 1234);
			var outcome = "";
			scene.FetchAndDownload.FetchStarted += (s, e) => ConnectionJobs.Print("fetch started");
			scene.FetchAndDownload.DownloadStarted += (s, e) => ConnectionJobs.Print("download started");
			// P0 prints the progress fraction as a whole percentage.
			scene.FetchAndDownload.DownloadProgressUpdated += (s, e) => ConnectionJobs.Print(string.Format("downloaded {0:P0}", e.Value));
			scene.FetchAndDownload.Completed += (s, e) => outcome = "completed";
			scene.FetchAndDownload.NetworkError += (s, e) => outcome = "network error";
			scene.Downloader.BundleDownloaded += (s, e) => ConnectionJobs.Print("bundle downloaded: " + e.ContentBundle.Name);
			scene.Assets.AssetsUpdated += (s, e) => ConnectionJobs.Print("lookup updated");
			Console.WriteLine("fetch and download");
			scene.FetchAndDownload.FetchAndDownload();
			EngineLoop.RunUntil(() => outcome != "", 30f);
			Console.WriteLine(outcome);
			if (outcome != "completed")
				return SdkJobs.Fail("the content could not be downloaded");
			var animation = scene.Assets.AssetData("AnimationData");
			if (animation == null)
				return SdkJobs.Fail("the car's language has no content: " + scene.Data.ToyLanguage);
			// persistentDataPath is replaced by "<phone>" so the output does not depend on the
			// machine.
			Console.WriteLine("AnimationData: {0}, version {1}, on disk and matching: {2}", animation.FilePath.Replace(Application.persistentDataPath, "<phone>"),
				animation.MetaDataValue("Animation Version"), animation.DoesAssetExist());
			var first = outcome;
			Console.WriteLine("again, nothing new to download");
			// A second run with nothing new to download must still report completed.
			outcome = "";
			scene.FetchAndDownload.FetchAndDownload();
			EngineLoop.RunUntil(() => outcome != "", 30f);
			Console.WriteLine(outcome);
			var second = outcome;
			Console.WriteLine("again, offline");
			// Only the host map is removed here, unlike Online(false). The third run must raise a
			// network error and leave the downloaded animation data on disk.
			Environment.SetEnvironmentVariable("CARS_HOST_MAP", null);
			outcome = "";
			scene.FetchAndDownload.FetchAndDownload();
			EngineLoop.RunUntil(() => outcome != "", 30f);
			Console.WriteLine(outcome);
			return first == "completed" && second == "completed" && outcome == "network error" && animation.DoesAssetExist() ? 0 : 1;
		}
	}
}
