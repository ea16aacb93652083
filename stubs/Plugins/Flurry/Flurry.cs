// Stand-in for the analytics service's engine plug-in: the service cannot be had, so each call is written to the log.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FlurrySDK
{
	public static class Flurry
	{
		private static void Send(string line)
		{
			Debug.Log("Analytics: " + line);
		}

		public static void StartSession(string apiKey, bool logCrashes)
		{
			Send("session started (key " + apiKey + ", crash reports " + (logCrashes ? "on" : "off") + ")");
		}

		public static void LogEvent(string name, Dictionary<string, string> parameters, bool isTimed)
		{
			Send((isTimed ? "timed event " : "event ") + name + (parameters == null ? "" : " (" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + ")"));
		}

		public static void EndTimedEvent(string name)
		{
			Send("end of timed event " + name);
		}

		public static void SetUserId(string userId)
		{
			Send("user " + userId);
		}
	}
}
