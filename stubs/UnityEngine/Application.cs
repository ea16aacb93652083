// Stand-in for the engine's Application: paths, platform, language and version come from settings
// (environment variables named in the README), with defaults under one folder per run.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		LinuxEditor = 16
	}

	/// <summary>The engine's numbering, which saved data uses.</summary>
	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English,
		Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian,
		Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian,
		Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified,
		ChineseTraditional, Unknown
	}

	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaCarrierDataNetwork,
		ReachableViaLocalAreaNetwork
	}

	public enum ApplicationInstallMode
	{
		Unknown,
		Store,
		DeveloperBuild,
		Adhoc,
		Enterprise,
		Editor
	}

	public static class Application
	{
		private static readonly string _root = Setting("CARS_DATA_DIR", Path.Combine(Path.GetTempPath(), "cars-run-" + Environment.ProcessId));

		/// <summary>An environment variable, or the default when it is not set.</summary>
		internal static string Setting(string name, string fallback)
		{
			var value = Environment.GetEnvironmentVariable(name);
			return string.IsNullOrEmpty(value) ? fallback : value;
		}

		private static T Setting<T>(string name, T fallback) where T : struct
		{
			T value;
			return Enum.TryParse(Setting(name, fallback.ToString()), true, out value) ? value : fallback;
		}

		internal static string Folder(string name)
		{
			var path = Path.Combine(_root, name);
			Directory.CreateDirectory(path);
			return path;
		}

		/// <summary>
		/// Each run gets a new folder under the temporary path unless CARS_DATA_DIR is set, so
		/// saved data do not carry over between runs, unlike Unity's persistent folder.
		/// </summary>
		public static string persistentDataPath
		{
			get { return Folder("persistent"); }
		}

		public static string temporaryCachePath
		{
			get { return Folder("cache"); }
		}

		public static string dataPath
		{
			get { return Folder("data"); }
		}

		public static string streamingAssetsPath
		{
			get { return Setting("CARS_STREAMING_ASSETS", Folder("streaming")); }
		}

		public static RuntimePlatform platform
		{
			get { return Setting("CARS_PLATFORM", RuntimePlatform.Android); }
		}

		public static SystemLanguage systemLanguage
		{
			get { return Setting("CARS_LANGUAGE", SystemLanguage.English); }
		}

		public static NetworkReachability internetReachability
		{
			get { return Setting("CARS_INTERNET", NetworkReachability.ReachableViaLocalAreaNetwork); }
		}

		public static string version
		{
			get { return Setting("CARS_APP_VERSION", "1.0.0"); }
		}

		public static bool isEditor
		{
			// Always false, even when CARS_PLATFORM names an editor platform, whereas Unity
			// reports true inside the editor.
			get { return false; }
		}

		public static bool isMobilePlatform
		{
			get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; }
		}

		public static bool isPlaying
		{
			get { return true; }
		}

		public static string bundleIdentifier
		{
			get { return identifier; }
		}

		public static string identifier
		{
			get { return Setting("CARS_BUNDLE_ID", "com.example.cars"); }
		}

		public static string productName
		{
			get { return "Cars"; }
		}

		public static string companyName
		{
			get { return Setting("CARS_COMPANY", "Cars"); }
		}

		public static string unityVersion
		{
			get { return "5.6.0"; }
		}

		public static bool genuine
		{
			get { return true; }
		}

		public static bool genuineCheckAvailable
		{
			get { return false; }
		}

		public static string installerName
		{
			get { return string.Empty; }
		}

		public static ApplicationInstallMode installMode
		{
			get { return ApplicationInstallMode.DeveloperBuild; }
		}

		public static int targetFrameRate { get; set; } = -1;

		public static bool runInBackground { get; set; }

		public static void OpenURL(string url)
		{
			// Only logs the address, unlike Unity, which opens it in the browser or matching app.
			Debug.Log("Application.OpenURL: " + url);
		}

		public static void Quit()
		{
			EngineLoop.Quit();
		}
	}
}
