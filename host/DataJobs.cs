/*
 * Runs the data-side jobs from the host's command line. Each job builds what it needs, either
 * plain instances or engine objects made with SceneBuilder's Inactive and Add, then drives them,
 * prints the results and returns 0 on success, 1 when a check fails and 2 on bad arguments. All
 * lists every job with its usage text. Jobs that build a scene start from EngineLoop.Reset,
 * directly or through PersistenceScene; the analytics job starts from ConnectionJobs.BuildApp
 * instead. Jobs move engine time forward explicitly with EngineLoop.Frame or RunUntil.
 * PersistenceScene and LoadSheet are public so other jobs can reuse them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Analytics;
using AssemblyCSharp;
using AssetCopier;
using Cars.Connection;
using Cars.ToyAdapter;
using I2.Loc;
using I2.Loc.SimpleJSON;
using IO;
using IO.DataPersistence;
using IO.DownloadHandlers;
using IO.Utils;
using ModulePresentationV2;
using PluginExtensions;
using UnityEngine;
using UnityEngine.Networking;
using WelvaFen;
using static Host.SceneBuilder;

namespace Host
{
	/// <summary>Files and data: the binary serializer, saved objects, paths, downloads, the
	/// localization sheet, analytics, copying packed files (IO, WelvaFen, Localization, Analytics,
	/// AssetCopier, PluginExtensions).</summary>
	public static class DataJobs
	{
		/// <summary>
		/// Each Job pairs a command name with its usage text and the method that runs it; the order
		/// here is the order they are listed in.
		/// </summary>
		public static IEnumerable<Job> All
		{
			get
			{
				yield return new Job("serialize", "[name]  write saved objects with the binary serializer and read them back", Serialize);
				yield return new Job("persist", "[number name]  saved objects written when they change, read on the next start", Persist);
				yield return new Job("paths", "where files go, moving and deleting them, their MD5", Paths);
				yield return new Job("download", "[url]  stream a download into a file", Download);
				yield return new Job("localize", "[csv]  load a localization sheet and speak the phone's language", Localize);
				yield return new Job("analytics", "the session, timed events and the car as the user", AnalyticsEvents);
				yield return new Job("assetcopy", "copy the files packed in the app where the app reads them", AssetCopy);
				yield return new Job("jsonbyte", "<json>  read and write bytes in JSON nodes", JsonByte);
			}
		}

		public static int Serialize(string[] args)
		{
			// With no argument, the name holds a non-ASCII letter and a control character, so the
			// round trip also tests how the serializer writes such text.
			var data = new TestData { Num = 3, Name = args.Length > 0 ? args[0] : "Āutumn \u0085 (needs escapes)" };
			var serializer = new BinarySerializer();
			// Two entries whose identifiers wrap the same TestData. The first carries its
			// serialized bytes, their MD5 and a pending update. The second has a null MD5 and a
			// three-byte payload, so a null string and raw bytes are part of the round trip.
			var entries = new Dictionary<PersistenceIdentifier, PersistenceData>
			{
				{ new PersistenceIdentifier { Instance = data }, new PersistenceData { MD5 = IOUtils.GenerateMD5HashString(serializer.Serialize(data)), data = serializer.Serialize(data), HasUpdate = true } },
				{ new PersistenceIdentifier { Instance = data }, new PersistenceData { MD5 = null, data = new byte[] { 0x80, 0x8B, 7 } } }
			};
			var bytes = serializer.Serialize(entries);
			Console.WriteLine("{0} bytes", bytes.Length);
			var back = serializer.Deserialize<Dictionary<PersistenceIdentifier, PersistenceData>>(bytes);
			foreach (var pair in back)
			{
				var instance = (TestData)pair.Key.Instance;
				Console.WriteLine("  {0} \"{1}\": MD5 {2}, {3} data bytes {4}, update {5}", instance.Num, instance.Name,
					pair.Value.MD5 ?? "null", pair.Value.data.Length, BitConverter.ToString(pair.Value.data.Take(4).ToArray()), pair.Value.HasUpdate);
			}
			var keys = back.Keys.ToList();
			// True only if the serializer rebuilds a shared reference as one object; false means
			// each key got its own copy.
			Console.WriteLine("the same object both times: " + ReferenceEquals(keys[0].Instance, keys[1].Instance));
			// Only the first key's name is compared with the original; the lines printed above
			// show the rest.
			return ((TestData)keys[0].Instance).Name == data.Name ? 0 : 1;
		}

		/// <summary>The saved-objects manager over the file provider, as a scene holds it.</summary>
		public static DataPersistenceManagerBehaviour PersistenceScene()
		{
			EngineLoop.Reset();
			// The object stays inactive until the provider and the manager's fields are set, so
			// the manager's start-up code runs with its provider already in place when SetActive
			// is called.
			var go = Inactive("Persistence");
			var provider = Add<FileSystemPersistentDataProvider>(go);
			var manager = Add<DataPersistenceManagerBehaviour>(go, "_dataProvider", provider, "_writeOnDestroy", true);
			go.SetActive(true);
			return manager;
		}

		public static int Persist(string[] args)
		{
			int number = 0;
			// With zero arguments the job only reads. One argument, or a first argument that is
			// not an integer, is a usage error. For example, "persist 5 car" sets number to 5 and
			// the name to car.
			if (args.Length == 1 || args.Length >= 2 && !int.TryParse(args[0], out number))
			{
				Console.Error.WriteLine("usage: persist [number name]");
				return 2;
			}
			PersistenceScene();
			var manager = Add<DataPersistenceManagerContainer>(Inactive("SavedObjects"));
			manager.gameObject.SetActive(true);
			// One frame runs the new objects' start-up before the count of saved objects is
			// printed.
			EngineLoop.Frame();
			Console.WriteLine("saved objects read at start: " + manager.EntryCount);
			if (args.Length >= 2)
			{
				// Prints what an earlier run with the same number and name saved, if anything.
				var saved = manager.FindMatchingInstance(new TestData { Num = number, Name = args[1] });
				Console.WriteLine("saved before: " + (saved != null ? saved.Num + " " + saved.Name : "no"));
				// The object is added with Num 0 and changed afterwards, so InstanceWillBeUpdated
				// shows whether the manager notices a change made after adding.
				var data = new TestData { Num = 0, Name = args[1] };
				manager.AddPersistenceEntry(data);
				data.Num = number;
				Console.WriteLine("changed since added: " + manager.InstanceWillBeUpdated(data));
				manager.WriteIfChanged();
				Console.WriteLine("written to " + Path.Combine(Application.persistentDataPath, "persistence.bytes"));
			}
			// Two byte arrays, [1,2] and [3], are aggregated and split again with the same char
			// argument 'A'. A correct round trip prints 01-02 | 03.
			var aggregator = new PersistentDataAggregator();
			aggregator.AddObjectData(new byte[] { 1, 2 });
			aggregator.AddObjectData(new byte[] { 3 });
			var parts = aggregator.GetObjectData('A', aggregator.GetAggregateData('A'));
			Console.WriteLine("aggregated and split again: " + string.Join(" | ", parts.Select(p => BitConverter.ToString(p))));
			return 0;
		}

		public static int Paths(string[] args)
		{
			EngineLoop.Reset();
			var go = Inactive("Files");
			// Adds one path provider per DataLocation value, all on the same inactive object, so
			// each line prints where notes.txt would go for that location.
			foreach (DataLocation location in Enum.GetValues(typeof(DataLocation)))
				Console.WriteLine("{0}: {1}", location, Add<PathProviderBehaviour>(go, "_fileName", "notes.txt", "_dataLocale", location).GetPath());
			var files = Add<PersistentDataFileManager>(go, "_dataPath", IO.DataPath.TemporaryCachePath);
			var source = Path.Combine(Application.persistentDataPath, "notes.txt");
			File.WriteAllText(source, "hello");
			Console.WriteLine("MD5 of notes.txt: " + IOUtils.GenerateMD5HashString(source));
			// Moves the file into the manager's current data path. The MD5 check then compares the
			// moved file with the hash of the five UTF-8 bytes of "hello".
			files.Move(source);
			var moved = Path.Combine(files.CurrentDataPath, "notes.txt");
			Console.WriteLine("moved to {0}: {1}, MD5 checks {2}", files.CurrentDataPath, File.Exists(moved), IOUtils.FileExistsMD5Check(moved, IOUtils.GenerateMD5HashString(Encoding.UTF8.GetBytes("hello"))));
			files.Delete(moved);
			Console.WriteLine("deleted: " + !File.Exists(moved));
			return 0;
		}

		public static int Download(string[] args)
		{
			EngineLoop.Reset();
			var url = args.Length > 0 ? args[0] : null;
			if (url == null)
			{
				var source = Path.Combine(Application.temporaryCachePath, "bundle.zip");
				File.WriteAllBytes(source, Enumerable.Range(0, 10000).Select(i => (byte)i).ToArray());
				url = new Uri(source).AbsoluteUri;
			}
			var target = Path.Combine(Application.persistentDataPath, "downloads", "bundle.zip");
			// The handler gets a 4096-byte buffer, so the 10000-byte default cannot arrive in one
			// buffer; if each piece filled it, the pieces would be 4096, 4096 and 1808 bytes.
			var handler = new ToFileDownloadHandler(new byte[4096], target);
			var request = new UnityWebRequest(url) { downloadHandler = handler };
			var operation = request.SendWebRequest();
			Console.WriteLine("downloading " + url);
			// Runs frames until the request finishes; 10f is the bound passed to RunUntil.
			EngineLoop.RunUntil(() => operation.isDone, 10f);
			Console.WriteLine("done: {0}, error: {1}, {2} bytes received, progress {3}", request.isDone, request.error ?? "none", handler.BytesReceived, request.downloadProgress);
			Console.WriteLine("file: {0} bytes at {1}", File.Exists(target) ? new FileInfo(target).Length : 0, target);
			return request.error == null ? 0 : 1;
		}

		public static int Localize(string[] args)
		{
			EngineLoop.Reset();
			LoadSheet(args.Length > 0 ? args[0] : null);
			Console.WriteLine("language {0} ({1})", LocalizationManager.CurrentLanguage, LocalizationManager.CurrentLanguageCode);
			Console.WriteLine("Menu/Drive: " + ScriptLocalization.Get("Menu/Drive"));
			Console.WriteLine("Menu/Race: " + ScriptLocalization.Get("Menu/Race"));
			// Succeeds when the drive term resolves to a non-null text in the current language.
			return ScriptLocalization.Get("Menu/Drive") != null ? 0 : 1;
		}

		/// <summary>Loads a localization sheet, a small one of the app's terms when none is given.</summary>
		public static void LoadSheet(string sheet = null)
		{
			// The default sheet has key, type and description columns, then three language
			// columns. "Race, now" is quoted because it contains a comma.
			if (sheet == null)
				sheet = SdkServiceJobs.WriteFile("LocalizationSheet.txt", "Key,Type,Desc,English [en],French [fr],German [de]\n" +
					"Menu/Drive,Text,,Drive,Conduire,Fahren\nMenu/Race,Text,,\"Race, now\",Course,Rennen\n");
			// The value WriteFile returned becomes the localization source.
			Localization.LocalizationSource.SetLocSource(sheet);
		}

		public static int AnalyticsEvents(string[] args)
		{
			var car = ConnectionJobs.BuildApp();
			var lines = new List<string>();
			// Keeps only log lines that start with "Analytics:". The handler is removed in
			// finally, so later jobs' logging is not captured even if a step throws.
			Action<string, LogType> keep = (text, type) => { if (text.StartsWith("Analytics:")) lines.Add(text); };
			UnityEngine.Debug.Logged += keep;
			try
			{
				var go = Inactive("Analytics");
				// The object is filled before activation: a session started on start, a timed
				// event toggled by reports from screen, and a user id set when the car connects.
				var control = Add<AnalyticsControlBehaviour>(go, "_apiKey", "CARS-KEY");
				Add<StartAnalyticsSessionOnStartBehaviour>(go, "_analyticsControl", control);
				var log = Add<LogAnalyticsEventBehaviour>(go, "_eventName", "DriveScreen", "_isTimed", true);
				var screen = Add<SendReportBehaviour>(go);
				Add<LogTimedToggleBehaviour>(go, "_logAnalytics", log, "_monitor", screen);
				Add<SetFlurryUserIdOnRobotInitBehaviour>(go, "_connectionControllerContainer", UnityEngine.Object.FindObjectOfType<ConnectionControllerContainerBehaviour>(),
					"_flurryAdapter", SingletonBehaviour<FlurryAdapterBehaviour>.Instance, "_lmqToyAdapterContainer", car);
				go.SetActive(true);
				EngineLoop.Frame();
				// The toggle gets two reports from the same monitor.
				screen.SendReport();
				screen.SendReport();
				// Connecting comes last, after the user-id behaviour is already active and
				// listening.
				ConnectionJobs.Connect(car);
			}
			finally
			{
				UnityEngine.Debug.Logged -= keep;
			}
			// Passes on exactly four analytics lines; more or fewer fail.
			return lines.Count == 4 ? 0 : 1;
		}

		public static int AssetCopy(string[] args)
		{
			EngineLoop.Reset();
			// Places a one-line sheet in the streaming assets folder, under the same relative name
			// the copier is given.
			var packed = Path.Combine(Application.streamingAssetsPath, "LMQ_App", "LocalizationSheet.txt");
			Directory.CreateDirectory(Path.GetDirectoryName(packed));
			File.WriteAllText(packed, "Key,English\n");
			var go = Inactive("Copier");
			var copier = Add<AndroidAssetCopier>(go, "m_streamingAssetFilesToCopy", new[] { "LMQ_App/LocalizationSheet.txt" });
			var reported = false;
			copier.OnFilesFinishedCopying.AddListener(() =>
			{
				reported = true;
				Console.WriteLine("  files copied at frame " + Time.frameCount);
			});
			var waited = false;
			go.SetActive(true);
			// The coroutine needs an active behaviour to run on, so its host is added after the
			// object is active. SendReportBehaviour only hosts the coroutine here. WaitThen sets
			// waited once WaitForFilesToBeCopied ends.
			Add<SendReportBehaviour>(go).StartCoroutine(WaitThen(copier.WaitForFilesToBeCopied(), () => waited = true));
			// Both the finished event and the end of the wait are required; 5f bounds the loop.
			EngineLoop.RunUntil(() => waited && reported, 5f);
			// GetFileNameForAsset gives the copy's location on this platform; the print checks
			// whether a file exists there.
			var copy = copier.GetFileNameForAsset("LMQ_App/LocalizationSheet.txt");
			Console.WriteLine("on {0}: copied {1}, waiting ended {2}, {3} there: {4}", Application.platform, copier.FilesCopied, waited, copy, File.Exists(copy));
			return waited && reported ? 0 : 1;
		}

		private static System.Collections.IEnumerator WaitThen(System.Collections.IEnumerator wait, Action then)
		{
			// Yielding the inner enumerator makes the coroutine runner finish it before then is
			// called.
			yield return wait;
			then();
		}

		public static int JsonByte(string[] args)
		{
			// Without an argument, both values are JSON strings. Brightness is 300, above the 255
			// a byte holds, so its print shows how GetAsByte treats an out-of-range value.
			var node = JSON.Parse(args.Length > 0 ? args[0] : "{\"volume\":\"200\",\"brightness\":\"300\"}");
			// A null node is reported as a usage error.
			if (node == null)
			{
				Console.Error.WriteLine("usage: jsonbyte <json>");
				return 2;
			}
			Console.WriteLine("volume {0}, brightness {1}", node["volume"].GetAsByte(), node["brightness"].GetAsByte());
			node["volume"].SetAsByte(7);
			Console.WriteLine("after setting the volume to 7: " + node.ToString());
			return 0;
		}
	}
}
