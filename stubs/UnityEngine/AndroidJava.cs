// Stand-in for the engine's Java bridge on Android: only the calls the project makes, answered from
// settings (the Wi-Fi SSID from CARS_WIFI_SSID, as Android reports it, in quotes; the external
// storage folder from CARS_EXTERNAL_STORAGE). An activity started (the app's settings page, a store
// page) is written to the log.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		private readonly object[] _args;

		public AndroidJavaObject(string className, params object[] args)
		{
			ClassName = className;
			_args = args ?? new object[0];
		}

		public string ClassName { get; private set; }

		public T Call<T>(string methodName, params object[] args)
		{
			return (T)Answer(ClassName + "." + methodName, args);
		}

		public void Call(string methodName, params object[] args)
		{
			Answer(ClassName + "." + methodName, args);
		}

		public T GetStatic<T>(string fieldName)
		{
			return (T)Answer(ClassName + "." + fieldName, new object[0]);
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			return (T)Answer(ClassName + "." + methodName, args);
		}

		public void CallStatic(string methodName, params object[] args)
		{
			Answer(ClassName + "." + methodName, args);
		}

		public override string ToString()
		{
			return ClassName + "(" + string.Join(", ", Array.ConvertAll(_args, a => a == null ? "null" : a.ToString())) + ")";
		}

		private object Answer(string member, object[] args)
		{
			if (member.EndsWith(".launchStorePageURL"))
				return new AndroidJavaObject("android.content.Intent", "android.intent.action.VIEW", args[0]);
			switch (member)
			{
				case "android.app.Activity.getPackageName":
					return Application.identifier;
				case "android.net.Uri.fromParts":
					return new AndroidJavaObject("android.net.Uri", args);
				case "android.content.Intent.addCategory":
				case "android.content.Intent.setFlags":
					return this;
				case "android.app.Activity.startActivity":
					Debug.Log("Android: start activity " + args[0]);
					return null;
				case "com.unity3d.player.UnityPlayer.currentActivity":
					return new AndroidJavaObject("android.app.Activity");
				case "android.app.Activity.getSystemService":
					return new AndroidJavaObject("android.net.wifi.WifiManager");
				case "android.net.wifi.WifiManager.getConnectionInfo":
					return new AndroidJavaObject("android.net.wifi.WifiInfo");
				case "android.os.Environment.getExternalStorageDirectory":
					return new AndroidJavaObject("java.io.File");
				case "java.io.File.getPath":
					return Application.Setting("CARS_EXTERNAL_STORAGE", Application.Folder("external"));
				case "android.net.wifi.WifiInfo.getSSID":
					return "\"" + Application.Setting("CARS_WIFI_SSID", "HomeNetwork") + "\"";
			}
			throw new NotSupportedException("Java call not known to the engine stand-in: " + member);
		}

		public void Dispose()
		{
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}

namespace AOT
{
	/// <summary>Marks a method that native code calls back; only the engine's ahead-of-time compiler reads it.</summary>
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class MonoPInvokeCallbackAttribute : Attribute
	{
		public MonoPInvokeCallbackAttribute(Type type)
		{
		}
	}
}
