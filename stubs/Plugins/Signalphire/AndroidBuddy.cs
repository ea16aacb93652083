// Stand-in for the Signalphire Android permission plug-in: the system's answers come from settings,
// CARS_PERMISSION_STATUS (granted, request or rationale) before the app asks and
// CARS_PERMISSION_ANSWER (allow, deny or never) when it asks; a permission allowed stays granted.
using System;
using System.Collections.Generic;
using Signalphire.AndroidBuddyPermissions;

namespace Signalphire
{
	public enum StatusResponse
	{
		PERMISSION_RESPONSE_ALREADY_GRANTED,
		PERMISSION_RESPONSE_GRANTED,
		PERMISSION_RESPONSE_CAN_REQUEST,
		PERMISSION_RESPONSE_PROVIDE_RATIONALE
	}

	public class AndroidBuddy
	{
		private static readonly AndroidBuddy _instance = new AndroidBuddy();
		private readonly HashSet<string> _granted = new HashSet<string>();
		private readonly HashSet<string> _denied = new HashSet<string>();

		public static event Action<List<AndroidPermissionRequestResult>> OnAndroidPermissionCallback;
		public static event Action OnNullPermission;

		public static AndroidBuddy Instance
		{
			get { return _instance; }
		}

		private static string Setting(string name, string fallback)
		{
			var value = Environment.GetEnvironmentVariable(name);
			return string.IsNullOrEmpty(value) ? fallback : value;
		}

		public StatusResponse GetAndroidPermissionStatus(string permission)
		{
			var status = Setting("CARS_PERMISSION_STATUS", "request");
			if (_granted.Contains(permission) || status == "granted")
				return StatusResponse.PERMISSION_RESPONSE_ALREADY_GRANTED;
			return _denied.Contains(permission) || status == "rationale" ? StatusResponse.PERMISSION_RESPONSE_PROVIDE_RATIONALE : StatusResponse.PERMISSION_RESPONSE_CAN_REQUEST;
		}

		/// <summary>The system's dialog: the answer comes back through OnAndroidPermissionCallback,
		/// 0 for allowed and -1 for denied; no permission at all gives OnNullPermission.</summary>
		public void RequestAndroidPermissions(string[] permissions)
		{
			if (permissions == null || permissions.Length == 0)
			{
				if (OnNullPermission != null)
					OnNullPermission();
				return;
			}
			var answer = Setting("CARS_PERMISSION_ANSWER", "allow");
			var results = new List<AndroidPermissionRequestResult>();
			foreach (var permission in permissions)
			{
				if (answer == "allow")
					_granted.Add(permission);
				else
					_denied.Add(permission);
				results.Add(new AndroidPermissionRequestResult { Permission = permission, RawStatus = answer == "allow" ? 0 : -1, NeverAskAgain = answer == "never" });
			}
			if (OnAndroidPermissionCallback != null)
				OnAndroidPermissionCallback(results);
		}

		/// <summary>Forgets the answers given: the app as newly installed.</summary>
		public void Reset()
		{
			_granted.Clear();
			_denied.Clear();
		}
	}
}

namespace Signalphire.AndroidBuddyPermissions
{
	public class AndroidPermissionRequestResult
	{
		public string Permission;
		public int RawStatus;
		public bool NeverAskAgain;
	}
}
