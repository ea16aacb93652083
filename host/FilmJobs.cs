/*
 * Exercises the Watch With Me feature end to end against synthetic film data. WriteFilm puts a
 * timeline, weighted tip events and fingerprint files for one film under streaming assets. Play
 * feeds the same seeded per-second codes to the native fingerprint entry point, so the listener
 * that Build wires up can match them and fire the film's moments. Pick builds that screen in an
 * app language and picks the first film. Select, Listen and Events run on top of Pick and compare
 * the ordered strings the screen's handlers collect in Seen. Unpack and Extras build their own
 * objects, and each job returns 0 when its closing checks hold, else 1.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using AssemblyCSharp;
using Cars.Animation;
using Cars.ContentManagement;
using Cars.ContentManagement.Fetch;
using Cars.Microphone;
using Cars.WatchWithMe;
using SoundEffects;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneBuilder;

namespace Host
{
	/// <summary>Watch With Me (Cars.WatchWithMe): the film data, listening to a film through the
	/// microphone, and what the film's moments do on the phone and the car.</summary>
	public static class FilmJobs
	{
		/// <summary>
		/// The jobs this class offers, each with a name, a description and the method that runs it;
		/// the iterator yields them lazily in this order.
		/// </summary>
		public static IEnumerable<Job> All
		{
			get
			{
				yield return new Job("filmunpack", "unpack the downloaded film data once its bundle arrives; not again when it is there", Unpack);
				yield return new Job("filmselect", "pick a film: its data in the app's language is loaded and listening starts", Select);
				yield return new Job("filmlisten", "the film plays in the room: the microphone matches it and the film's moments fire", Listen);
				yield return new Job("filmevents", "a film's moments become tips, picked by weight, and car animations", Events);
				yield return new Job("filmextras", "timed pop-ups, the microphone test button, the denied-microphone popup, the film list, the test listener", Extras);
			}
		}

		/// <summary>
		/// Native entry points in the audio_fingerprint library: Hear takes a buffer of fingerprint
		/// codes with its byte count, and Silence is called before each listener screen is built.
		/// </summary>
		[DllImport("audio_fingerprint")] private static extern void FingerprintStub_Hear(byte[] codes, uint size);
		[DllImport("audio_fingerprint")] private static extern void FingerprintStub_Silence();

		/// <summary>
		/// Interval is both the seconds each fingerprint file covers and the number of codes in it,
		/// one a second. Files is how many files there are, so a film has 10 × 4 = 40 codes
		/// covering seconds 0 to 39.
		/// </summary>
		private const uint Interval = 10;
		private const uint Files = 4;

		/// <summary>A film's fingerprint codes in a language, one a second.</summary>
		public static byte[] Codes(string film, string language)
		{
			// The seed folds the characters of film plus language as seed * 31 + c, starting from
			// 17, and wraps in the default unchecked context. The same film and language give the
			// same seed on each call, so WriteFilm and Play agree on every code.
			var random = new System.Random((film + language).Aggregate(17, (seed, c) => seed * 31 + c));
			// 40 bytes; the byte at index s is the code for second s.
			var codes = new byte[Interval * Files];
			random.NextBytes(codes);
			return codes;
		}

		/// <summary>The film's moments in a language: two markers, each with two tips.</summary>
		private static readonly Dictionary<string, int[]> Markers = new Dictionary<string, int[]> { { "English", new[] { 12, 25 } }, { "French", new[] { 14, 27 } } };

		/// <summary>
		/// Builds a GUID-shaped id from a language digit ("1" for English, "2" for any other
		/// language) and the marker index. English index 0 gives
		/// "10000000-0000-0000-0000-000000000000", and French index 1 gives
		/// "21000000-0000-0000-0000-000000000000". Single-digit indices keep it 36 characters, and
		/// Pick tells a loaded timeline's language by the "1" after "id":".
		/// </summary>
		public static string MomentId(string language, int index)
		{
			return (language == "English" ? "1" : "2") + index + "000000-0000-0000-0000-000000000000";
		}

		/// <summary>The film's data as the app ships it under streamingAssets: the timeline, the
		/// events and the fingerprint files, in English and French.</summary>
		public static void WriteFilm(string film)
		{
			// One folder per language in Markers, Films/<film>/<language>, each with its own
			// timeline, events and fingerprint files.
			foreach (var language in Markers.Keys)
			{
				var folder = Path.Combine(Application.streamingAssetsPath, "Films", film, language);
				Directory.CreateDirectory(folder);
				var markers = Markers[language];
				// Timeline: one entry per marker with its id and second; English gives id
				// 10000000-… at 12 and 11000000-… at 25.
				File.WriteAllText(Path.Combine(folder, film + "_TimeLineData.json"), "[" + string.Join(",", markers.Select((t, i) =>
					"{\"id\":\"" + MomentId(language, i) + "\",\"timestamp\":" + t + "}")) + "]");
				// Events: one entry per marker, in timeline order, each holding two tips of weight
				// 1. The first tip's animation is Cheer for marker 0 and Sigh for marker 1, and
				// the second tip's is Giggle for both, matching the keys Build packs.
				File.WriteAllText(Path.Combine(folder, film + "_EventData.json"), "[" + string.Join(",", markers.Select((t, i) =>
					"{\"events\":[" + Tip(1, language + " tip " + i + "a", i == 0 ? "Cheer" : "Sigh") + "," + Tip(1, language + " tip " + i + "b", "Giggle") + "]}")) + "]");
				// Splits the 40 codes into four 10-byte files named by their first second:
				// Cars1_0.bytes, Cars1_10.bytes, Cars1_20.bytes and Cars1_30.bytes.
				var codes = Codes(film, language);
				for (var f = 0; f < Files; f++)
					File.WriteAllBytes(Path.Combine(folder, film + "_" + f * Interval + ".bytes"), codes.Skip((int)(f * Interval)).Take((int)Interval).ToArray());
			}
		}

		/// <summary>
		/// One weighted event as JSON text, with layout 1, a single tip.png image and the animation
		/// as bundle_id. The text and the animation are placed between quotes as they are, so they
		/// must hold no quote or backslash.
		/// </summary>
		private static string Tip(int weight, string text, string animation)
		{
			return "{\"weight\":" + weight + ",\"event\":{\"layout\":1,\"images\":[\"tip.png\"],\"text\":[\"" + text + "\"],\"bundle_id\":\"" + animation + "\"}}";
		}

		/// <summary>The film plays in the room from one second to another: the microphone hears each
		/// second's code as it goes, the last few at a time.</summary>
		public static void Play(string film, string language, int from, int to)
		{
			// Feeds each second from the first value up to but not including the second, one code
			// per call, with two engine frames after each. Play(film, language, 0, 30) therefore
			// hears 30 codes. The seconds must stay below 40, the length of Codes.
			var codes = Codes(film, language);
			for (var second = from; second < to; second++)
			{
				FingerprintStub_Hear(new[] { codes[second] }, 1);
				EngineLoop.Frames(2);
			}
		}

		/// <summary>The Watch With Me screen: three film toggles, each with its data and starter; the
		/// listener on the microphone; the moments' tips and car animations.</summary>
		public sealed class FilmScene
		{
			/// <summary>
			/// Root is the WatchWithMe object, and Toggles holds Cars1, Cars2 and Cars3 in that
			/// order. Seen is appended to by the handlers Build and Pick attach, in the order the
			/// events arrive; the jobs clear it and compare it.
			/// </summary>
			public GameObject Root;
			public List<Toggle> Toggles = new List<Toggle>();
			public MovieListenerBehaviour Listener;
			public MovieDataProviderBehaviour Data;
			public MovieEventProviderBehaviour Tips;
			public LMQToyAnimationEventProviderBehaviour Animations;
			public List<string> Seen = new List<string>();
		}

		/// <summary>
		/// Packs three car animations into the manifest: Cheer, Sigh and Giggle at indices 0 to 2,
		/// category Cars1, bundle ids 40, 41 and 42. It then writes Cars1's film data and assembles
		/// the screen. Each film gets its own toggle, data provider and listener starter. The tip
		/// importer reads only Cars1's provider, the tips come from that importer and the listener,
		/// and the car animations come from the tips.
		/// </summary>
		public static FilmScene Build()
		{
			Cars.ToyAdapter.LMQToyAdapterContainerBehaviour car;
			var controller = AnimationJobs.Controller(out car);
			FingerprintStub_Silence();
			var packer = new RobotAnimationPacker();
			foreach (var animation in new[] { "Cheer", "Sigh", "Giggle" }.Select((key, i) => new { key, i }))
			{
				var file = SdkServiceJobs.WriteFile(animation.key + ".bin", animation.key);
				packer.AddAnimationFile(file);
				packer.SetKey(animation.i, animation.key);
				packer.AddCategory(animation.i, "Cars1");
				packer.SetBundleId(animation.i, 40 + animation.i);
			}
			AnimationJobs.SaveManifest(packer);
			WriteFilm("Cars1");
			var scene = new FilmScene();
			// Root and go are the same object.
			var go = scene.Root = Inactive("WatchWithMe");
			var microphone = Microphone(go);
			// The listener takes a minimum score and range of 5 and the microphone that Microphone
			// set up for this screen.
			scene.Listener = Add<MovieListenerBehaviour>(go, "_minimumScore", 5, "_minimumRange", 5, "_microphoneConfigurable", microphone, "_forceSpeaker", Add<ForceIphoneSpeakerBehaviour>(go));
			var provider = AnimationJobs.Provider(go, "Cars1");
			// Only Cars1 gets data written here; Cars2 and Cars3 are built the same way, with
			// paths to folders WriteFilm does not make for them.
			var selections = new[] { "Cars1", "Cars2", "Cars3" }.Select(film =>
			{
				var filmObject = Inactive(film, go);
				var toggle = Add<Toggle>(filmObject);
				scene.Toggles.Add(toggle);
				var data = Add<MovieDataProviderBehaviour>(filmObject);
				var parameters = new MovieDataFileParams("Films/" + film + "/English", film);
				// These must match what WriteFilm wrote: a file every 10 s, four of them.
				Set(parameters, "_timestampIntervalSeconds", Interval);
				Set(parameters, "_fingerprintFileCount", Files);
				// Eight language entries, each a field name and value pair that Items turns into a
				// WatchWithMeDataPath of Films/<film>/<language>. WriteFilm writes only English
				// and French.
				var paths = new[] { "English", "French", "Italian", "German", "Spanish", "Japanese", "Chinese", "Korean" }.Select(l => new object[] { "_dataPath", "Films/" + film + "/" + l }).ToArray();
				var starter = Add<StartMovieListenerBehaviour>(filmObject, "_dataProvider", data, "_animationManifestKey", film, "_fileParamsList", parameters,
					"_dataPaths", List(Items(typeof(StartMovieListenerBehaviour), "WatchWithMeDataPath", paths)));
				return new MovieStarterSelection { Toggle = toggle, ListenerStarter = starter };
			}).ToArray();
			// Tips and animations come only from the first film's provider, whichever toggle is
			// picked.
			scene.Data = selections[0].ListenerStarter.DataProvider;
			var importer = Add<MovieEventDataImporterBehaviour>(go, "_movieDataProvider", scene.Data);
			scene.Tips = Add<MovieEventProviderBehaviour>(go, "_dataImporter", importer, "_movieListener", scene.Listener);
			scene.Animations = Add<LMQToyAnimationEventProviderBehaviour>(go, "_movieEventProvider", scene.Tips, "_animationController", controller, "_animationManifestProvider", provider);
			Add<MovieSelectionBehaviour>(go, "_carsOne", selections[0], "_carsTwo", selections[1], "_carsThree", selections[2], "_movieListener", scene.Listener,
				"_animationEventProvider", scene.Animations);
			scene.Listener.StartedListening += (s, e) => scene.Seen.Add("listening");
			// Records the listener's time guess rounded to whole seconds, such as "match, the film
			// at 13 s", which Listen filters on.
			scene.Listener.MatchFound += (s, e) => scene.Seen.Add(string.Format("match, the film at {0:F0} s", scene.Listener.CurrentTimeGuess));
			scene.Listener.TimelineEventHappened += (s, e) => scene.Seen.Add("moment " + e.Id);
			// A null tip list becomes an empty array, giving "tip: " with nothing after it.
			scene.Tips.NotificationDataUpdated += (s, e) => scene.Seen.Add("tip: " + string.Join(" ", e.EventData.TipTexts ?? new string[0]));
			scene.Animations.MovieEventLmqToyAnimationStarted += (s, e) => scene.Seen.Add("car animation " + e.AnimationId);
			// Activation comes only after every field and handler is set, and is followed by one
			// frame.
			go.SetActive(true);
			EngineLoop.Frame();
			return scene;
		}

		/// <summary>The films' data as the content service holds it: Movies.zip with a folder a film,
		/// two loose files each and a folder a language (the third film in English only).</summary>
		private static byte[] MoviesZip()
		{
			// Three films: Cars1 with 24 fingerprint files in each of eight languages, Cars2 with
			// 22, and Cars3 with 21 in English only. With two loose files per film, the archive
			// holds 194 + 178 + 23 = 395 file entries and 21 folder entries.
			var films = new[] { new { Name = "Cars1", Files = 24, English = false }, new { Name = "Cars2", Files = 22, English = false }, new { Name = "Cars3", Files = 21, English = true } };
			var languages = new[] { "Chinese", "English", "French", "German", "Italian", "Japanese", "Korean", "Spanish" };
			var zipped = new MemoryStream();
			// leaveOpen true keeps the MemoryStream usable. Disposing the archive writes its
			// central directory, so ToArray runs only after the using block.
			using (var zip = new ZipArchive(zipped, ZipArchiveMode.Create, true))
			{
				// Names ending in "/" are folder entries.
				zip.CreateEntry("Movies/");
				foreach (var film in films)
				{
					var folder = "Movies/" + film.Name + "/";
					zip.CreateEntry(folder);
					// Each entry holds short text, such as "Cars1 poster.png" or "English3".
					foreach (var loose in new[] { "poster.png", "info.json" })
						using (var writer = new StreamWriter(zip.CreateEntry(folder + loose).Open()))
							writer.Write(film.Name + " " + loose);
					foreach (var language in film.English ? new[] { "English" } : languages)
					{
						zip.CreateEntry(folder + language + "/");
						for (var i = 0; i < film.Files; i++)
							using (var writer = new StreamWriter(zip.CreateEntry(folder + language + "/" + film.Name + "_" + i + ".bytes").Open()))
								writer.Write(language + i);
					}
				}
			}
			return zipped.ToArray();
		}

		/// <summary>A start of the app: the unpacker, and the content download that brings the films.</summary>
		private static DecompressMovieDataBehaviour StartApp(out ContentFetchAndDownload content, List<string> seen)
		{
			// Each call builds a new App object on a fresh scene: a fetcher for bundle LMQ_WWM, a
			// downloader, the fetch-and-download coordinator, and the unpacker reading from that
			// downloader. The download and unpack completion events append "downloaded" and
			// "unpacked" to seen, which Unpack compares in order.
			SdkJobs.StartScene();
			var go = Inactive("App");
			var fetcher = Add<ContentBundleFetchBehaviour>(go, "_bundleId", "LMQ_WWM");
			var downloader = Add<ContentBundleDownloadBehaviour>(go);
			content = Add<ContentFetchAndDownload>(go, "_fetchManager", Add<ContentBundleFetchManager>(go), "_fetchBehaviours", new AbstractBundleFetchBehaviour[] { fetcher },
				"_downloader", downloader);
			var unpacker = Add<DecompressMovieDataBehaviour>(go, "_downloadBehaviour", downloader);
			unpacker.DecompressionComplete += (s, e) => seen.Add("unpacked");
			content.Completed += (s, e) => seen.Add("downloaded");
			go.SetActive(true);
			EngineLoop.Frame();
			return unpacker;
		}

		/// <summary>
		/// Publishes Movies.zip as bundle LMQ_WWM on the content service, then starts the app
		/// twice. The first start must find no films, then download and unpack, waiting up to 60 s
		/// for "unpacked". The second start runs five frames and must record nothing. The job
		/// passes only when all four checks hold.
		/// </summary>
		public static int Unpack(string[] args)
		{
			SdkJobs.StartScene();
			ContentJobs.Service();
			ContentJobs.Publish("LMQ_WWM", "Movies.zip", MoviesZip(), "");
			var seen = new List<string>();
			ContentFetchAndDownload content;
			StartApp(out content, seen);
			// Read before fetching; the job passes only if it is false here.
			var before = DecompressMovieDataBehaviour.DoWatchWithMeFilesExist();
			Console.WriteLine("first start: films on the phone: {0}; the content is fetched", before);
			content.FetchAndDownload();
			EngineLoop.RunUntil(() => seen.Contains("unpacked"), 60f);
			// Counts every file under persistent data LMQ_WWM/Movies, searching subfolders too.
			var folder = Path.Combine(Application.persistentDataPath, "LMQ_WWM", "Movies");
			ConnectionJobs.Print(string.Join(", ", seen) + "; films on the phone: " + DecompressMovieDataBehaviour.DoWatchWithMeFilesExist() + ", " +
				Directory.GetFiles(folder, "*", SearchOption.AllDirectories).Length + " files");
			// A copy, since seen is cleared and reused for the second start.
			var first = seen.ToList();
			Console.WriteLine("next start");
			seen.Clear();
			StartApp(out content, seen);
			EngineLoop.Frames(5);
			ConnectionJobs.Print("unpacking: " + DecompressMovieDataBehaviour.DecompressingFiles + "; " + (seen.Count == 0 ? "nothing unpacked again" : string.Join(", ", seen)));
			return !before && first.SequenceEqual(new[] { "downloaded", "unpacked" }) && DecompressMovieDataBehaviour.DoWatchWithMeFilesExist() && seen.Count == 0 ? 0 : 1;
		}

		/// <summary>A screen's microphone and its permission, which starts the microphone once granted.</summary>
		private static MicrophoneConfigurableContainerBehaviour Microphone(GameObject go)
		{
			// The permission's OnPermissionGrantedEvent calls InitializeMicrophone, so the
			// microphone starts only once the permission is granted. Its popup factory loads the
			// PopupGeneral scene, which Extras registers through GraphJobs.
			var microphone = Add<MicrophoneConfigurableContainerBehaviour>(go);
			var initialize = new UnityEngine.Events.UnityEvent();
			initialize.AddListener(microphone.InitializeMicrophone);
			Add<Permissions.MicrophonePermission>(go, "_headerLocKey", "perm_microphone", "_messageLocKey", "perm_microphone_why", "_backgroundedMonitor", Add<Cars.Loading.OnAppResumeBehaviour>(go), "_genPopupModuleFactory",
				Add<Cars.ModulePresentation.SceneModules.PopupGeneralSceneModuleFactoryBehaviour>(go, "_sceneName", "PopupGeneral"), "_microphoneContainer", microphone,
				"_monitor", Add<SendReportBehaviour>(Inactive("MicrophoneReady", go)), "OnPermissionGrantedEvent", initialize, "OpenSettingsEvent", new UnityEngine.Events.UnityEvent());
			return microphone;
		}

		/// <summary>The app in a language, the screen built, and a film picked.</summary>
		public static FilmScene Pick(string language)
		{
			// Sets the app language before Build and the pick, resets the Android helper and asks
			// it for RECORD_AUDIO. It then turns on Cars1's toggle and waits up to 5 s for
			// "listening".
			SdkJobs.StartScene();
			DataJobs.LoadSheet();
			I2.Loc.LocalizationManager.CurrentLanguage = language;
			Signalphire.AndroidBuddy.Instance.Reset();
			Signalphire.AndroidBuddy.Instance.RequestAndroidPermissions(new[] { "android.permission.RECORD_AUDIO" });
			var scene = Build();
			// A timeline's language is told by its ids: English ids from MomentId begin with 1, so
			// the text holds "id":"1; any other timeline is labelled French.
			scene.Data.TimelineLoaded += (s, e) => scene.Seen.Add("timeline " + (e.Data.Contains("\"id\":\"1") ? "English" : "French"));
			Console.WriteLine("the app in {0}; Cars1 picked", language);
			scene.Toggles[0].isOn = true;
			EngineLoop.RunUntil(() => scene.Seen.Contains("listening"), 5f);
			foreach (var seen in scene.Seen)
				ConnectionJobs.Print(seen);
			return scene;
		}

		public static int Select(string[] args)
		{
			var french = Pick("French");
			// For the French run, prints each toggle as one that can be picked or one that waits,
			// by its interactable flag.
			var others = string.Join(", ", french.Toggles.Select(t => t.name + (t.interactable ? " can be picked" : " waits")));
			ConnectionJobs.Print(others);
			var english = Pick("English");
			// Each run must see exactly its timeline and then listening, and after the French pick
			// every toggle must be interactable.
			return french.Seen.SequenceEqual(new[] { "timeline French", "listening" }) && english.Seen.SequenceEqual(new[] { "timeline English", "listening" }) &&
				french.Toggles.All(t => t.interactable) ? 0 : 1;
		}

		public static int Listen(string[] args)
		{
			var scene = Pick("English");
			scene.Seen.Clear();
			Console.WriteLine("the film plays in the room from 0 s to 30 s");
			// Seconds 0 to 29 cover the English markers at 12 and 25 s, so two moments are
			// expected, in that order.
			Play("Cars1", "English", 0, 30);
			var moments = scene.Seen.Where(x => x.StartsWith("moment")).ToList();
			// Prints every line except matches, keeping only the matches guessed at 5, 13 and 26
			// s; the total match count is printed next.
			foreach (var seen in scene.Seen.Where(x => !x.StartsWith("match") || x.EndsWith(" 5 s") || x.EndsWith(" 13 s") || x.EndsWith(" 26 s")))
				ConnectionJobs.Print(seen);
			ConnectionJobs.Print("matches: " + scene.Seen.Count(x => x.StartsWith("match")));
			// For indices 0 and 1 the id is already 36 characters, so each substring is the whole
			// id.
			return moments.SequenceEqual(new[] { "moment " + MomentId("English", 0).Substring(0, 36), "moment " + MomentId("English", 1).Substring(0, 36) }) ? 0 : 1;
		}

		public static int Events(string[] args)
		{
			var scene = Pick("English");
			scene.Seen.Clear();
			// CoreStub.Count before playing marks where this job's traffic begins; Settle(mark)
			// later returns what came after it.
			var mark = CoreStub.Count;
			Console.WriteLine("the film plays from 10 s to 27 s");
			// Seconds 10 to 26 include both English markers, and the 3 s after let the car traffic
			// arrive. One c:execanimationprofile per moment gives the two that are expected.
			Play("Cars1", "English", 10, 27);
			EngineLoop.RunFor(3f);
			foreach (var seen in scene.Seen.Where(x => !x.StartsWith("match")))
				ConnectionJobs.Print(seen);
			var sent = SdkJobs.Settle(mark).Where(t => t.StartsWith("c:execanimationprofile")).ToList();
			ConnectionJobs.Print("to the car: " + string.Join(", ", sent));
			Console.WriteLine("the first moment, forty times: which tip");
			scene.Seen.Clear();
			// Forty mock events of the first moment. Its two tips both weigh 1, and the job
			// expects both texts, tip 0a and tip 0b, to be picked at least once.
			for (var i = 0; i < 40; i++)
				scene.Listener.SendMockEvent(MomentId("English", 0));
			var picks = scene.Seen.Where(x => x.StartsWith("tip")).GroupBy(x => x).Select(g => g.Key + " x" + g.Count()).ToList();
			ConnectionJobs.Print(string.Join(", ", picks));
			return sent.Count == 2 && picks.Count == 2 ? 0 : 1;
		}

		/// <summary>
		/// Builds smaller Watch With Me parts on one root: two timed pop-ups, the microphone test
		/// button, the denied-microphone popup with Android and iOS panels, a two-item film list,
		/// and a test listener on its own screen kept off. After 6 s both pop-ups should have
		/// fired. The mic test then runs, and the denied popup shows if the microphone is not
		/// listening. Last, the test listener hears seconds 5 to 14, which include the English
		/// marker at 12 s.
		/// </summary>
		public static int Extras(string[] args)
		{
			SdkJobs.StartScene();
			Signalphire.AndroidBuddy.Instance.Reset();
			// A small sheet giving English texts for the permission's header and message keys and
			// for gen_ok.
			DataJobs.LoadSheet(SdkServiceJobs.WriteFile("MicrophoneSheet.txt", "Key,Type,Desc,English [en]\nperm_microphone,Text,,Microphone\n" +
				"perm_microphone_why,Text,,Watching with your car needs the microphone\ngen_ok,Text,,OK\n"));
			GraphJobs.StartSceneManager();
			GraphJobs.RegisterPopupScene();
			WriteFilm("Cars1");
			FingerprintStub_Silence();
			var go = Inactive("WatchWithMeExtras");
			var seen = new List<string>();
			Console.WriteLine("pop-ups at 2 s and 5 s");
			// Each pop-up carries one tip text and a delay; in the 6 s run, those at 2 s and 5 s
			// both fire, each logged with the time it fired.
			Func<string, float, PopupEventData> popup = (text, after) => new PopupEventData { FireAfterSeconds = after, EventData = new EventData { TipTexts = new[] { text } } };
			var popups = Add<PopupNotificationEventProviderBehaviour>(go, "_popupEventData", new[] { popup("Get your car ready", 2f), popup("Grab some popcorn", 5f) });
			popups.NotificationDataUpdated += (s, e) => seen.Add(string.Format("pop-up at {0:F0} s: {1}", Time.time, e.EventData.TipTexts[0]));
			var micButton = Add<SendReportBehaviour>(Inactive("TestMic", go));
			Add<TestMicOnButtonPressedBehaviour>(micButton.gameObject, "_monitor", micButton);
			var denied = Add<PermissionDeniedPopupBehaviour>(go, "_animator", Add<Animator>(go), "_androidVersion", Inactive("AndroidPanel", go), "_iosVersion", Inactive("IosPanel", go));
			// Both panels start off, so the later list of active Panel objects shows only what
			// ActivatePopup turns on.
			denied.transform.Find("AndroidPanel").gameObject.SetActive(false);
			denied.transform.Find("IosPanel").gameObject.SetActive(false);
			var list = Add<MovieListBehaviour>(go, "_movieItems", new[] { "Cars1", "Cars2" }.Select(title =>
			{
				var item = new MovieItem();
				Set(item, "_movieTitle", title);
				Set(item, "_fingerprint", new TextAsset(title + " codes"));
				Set(item, "_timeline", new TextAsset("[]"));
				return item;
			}).ToArray());
			var microphone = Microphone(go);
			var screen = Inactive("TestListenerScreen", go);
			// Kept off until its begin report, after the other checks are done.
			screen.SetActive(false);
			var listener = Add<MovieListenerBehaviour>(screen, "_minimumScore", 5, "_minimumRange", 5, "_microphoneConfigurable", microphone, "_forceSpeaker", Add<ForceIphoneSpeakerBehaviour>(screen));
			var data = Add<MovieDataProviderBehaviour>(screen);
			var parameters = new MovieDataFileParams("Films/Cars1/English", "Cars1");
			Set(parameters, "_timestampIntervalSeconds", Interval);
			Set(parameters, "_fingerprintFileCount", Files);
			var start = Add<SendReportBehaviour>(Inactive("Begin", screen));
			var ready = Add<StartMovieListenerOnDataReadyBehaviour>(screen, "_movieListener", listener, "_movieDataProvider", data, "_permissionDeniedPopup", denied);
			Add<TestMovieListenerOnButtonPressedBehaviour>(screen, "_movieListener", listener, "_monitor", start, "_movieDataProvider", data, "_startListenerOnReady", ready,
				"_movieDataFileParams", parameters);
			listener.StartedListening += (s, e) => seen.Add("test listener started");
			listener.TimelineEventHappened += (s, e) => seen.Add("test listener moment " + e.Id);
			microphone.RequestPermission += (s, e) => seen.Add("the microphone asks for its permission");
			go.SetActive(true);
			EngineLoop.RunFor(6f);
			Console.WriteLine("the microphone test button: the microphone asks for its permission, the user taps OK and answers; the test object goes");
			micButton.SendReport();
			ConnectionJobs.Print("popup: " + AppJobs.Popup(false));
			// Read before the test button is destroyed; after destruction the microphone must no
			// longer be listening.
			var listening = MicrophoneConfigurableBehaviour.Instance.IsListening;
			UnityEngine.Object.Destroy(micButton.gameObject);
			EngineLoop.Frame();
			seen.Add(string.Format("microphone listening: {0}, after the test: {1}", listening, MicrophoneConfigurableBehaviour.Instance.IsListening));
			if (!listening)
			{
				Console.WriteLine("the microphone was refused: its popup, as the screen's flow shows it");
				// Runs only when the microphone was refused; ActivatePopup is given the platform
				// to pick its panel.
				denied.ActivatePopup(Application.platform);
			}
			seen.Add("denied popup: " + string.Join(", ", go.GetComponentsInChildren<Transform>().Where(t => t.name.EndsWith("Panel") && t.gameObject.activeSelf).Select(t => t.name)));
			seen.Add("film list: " + string.Join(", ", list.GetMovies().Select(m => m.MovieTitle + " (" + m.Fingerprint.text + ")")));
			Console.WriteLine("the test listener's screen: begin, then the film plays from 5 s to 15 s");
			screen.SetActive(true);
			start.SendReport();
			EngineLoop.RunUntil(() => seen.Contains("test listener started"), 5f);
			Play("Cars1", "English", 5, 15);
			foreach (var line in seen)
				ConnectionJobs.Print(line);
			// Passes when five things hold. Both pop-ups fired and the permission was requested.
			// Listening was False after the test. The denied panel matches the outcome: none when
			// listening, IosPanel on an iPhone player, AndroidPanel otherwise. The test listener's
			// moment was seen exactly when the microphone was listening or the platform is an
			// iPhone player.
			return seen.Count(l => l.StartsWith("pop-up")) == 2 && seen.Contains("the microphone asks for its permission") && seen.Contains(string.Format("microphone listening: {0}, after the test: False", listening)) &&
				seen.Contains("denied popup: " + (listening ? "" : Application.platform == RuntimePlatform.IPhonePlayer ? "IosPanel" : "AndroidPanel")) && (listening || Application.platform == RuntimePlatform.IPhonePlayer) == seen.Contains("test listener moment " + MomentId("English", 0).Substring(0, 36)) ? 0 : 1;
		}
	}
}
