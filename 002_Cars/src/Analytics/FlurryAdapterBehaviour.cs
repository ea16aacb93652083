// The analytics service behind this adapter cannot be had: this stand-in writes each call to the log.
using System.Collections.Generic;
using System.Linq;
using Analytics.SytavanStats;
using UnityEngine;

namespace Analytics
{
	/// <summary>
	/// The app's one connection to the analytics service.
	/// </summary>
	public class FlurryAdapterBehaviour : SingletonBehaviour<FlurryAdapterBehaviour>, IFlurryAdapter
	{
		public string ApiKey { get; set; }

		public bool LogCrashes { get; set; }

		private static void Send(string line)
		{
			Debug.Log("Analytics: " + line);
		}

		public void StartSession()
		{
			Send("session started");
		}

		public void LogEvent(string name, bool isTimed)
		{
			Send((isTimed ? "timed event " : "event ") + name);
		}

		public void EndTimedEvent(string name)
		{
			Send("end of timed event " + name);
		}

		public void LogParameterizedEvent(string name, Dictionary<string, string> parameters, bool isTimed)
		{
			Send((isTimed ? "timed event " : "event ") + name + " (" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + ")");
		}

		public void SetUserId(string userId)
		{
			Send("user " + userId);
		}
	}

	/// <summary>
	/// Starts the analytics session with the app's key.
	/// </summary>
	public class AnalyticsControlBehaviour : MonoBehaviour
	{
		[SerializeField]
		private string _apiKey;

		[SerializeField]
		private bool _logCrashes;

		public void StartAnalytics()
		{
			var adapter = SingletonBehaviour<FlurryAdapterBehaviour>.Instance;
			adapter.ApiKey = _apiKey;
			adapter.LogCrashes = _logCrashes;
			adapter.StartSession();
		}
	}

	/// <summary>
	/// Logs the event named in the inspector, plain or timed.
	/// </summary>
	public class LogAnalyticsEventBehaviour : MonoBehaviour
	{
		[SerializeField]
		private string _eventName;

		[SerializeField]
		private bool _isTimed;

		public void LogEvent()
		{
			SingletonBehaviour<FlurryAdapterBehaviour>.Instance.LogEvent(_eventName, _isTimed);
		}

		public void EndTimedEvent()
		{
			SingletonBehaviour<FlurryAdapterBehaviour>.Instance.EndTimedEvent(_eventName);
		}
	}
}
