/*
 * Wraps the analytics SDK in one scene-wide singleton and adds two inspector-driven components
 * that use it. One sets the key and crash flag and then starts the session. The other logs or ends
 * a named event.
 */
using System.Collections.Generic;
using Analytics.SytavanStats;
using FlurrySDK;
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

		public void StartSession()
		{
			Flurry.StartSession(ApiKey, LogCrashes);
		}

		public void LogEvent(string name, bool isTimed)
		{
			// A plain event is the same SDK call as a parameterised one, made with null
			// parameters.
			Flurry.LogEvent(name, null, isTimed);
		}

		public void EndTimedEvent(string name)
		{
			Flurry.EndTimedEvent(name);
		}

		public void LogParameterizedEvent(string name, Dictionary<string, string> parameters, bool isTimed)
		{
			Flurry.LogEvent(name, parameters, isTimed);
		}

		public void SetUserId(string userId)
		{
			Flurry.SetUserId(userId);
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
			// StartSession reads these two properties, so they must be set before it is called.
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
			// This uses the same event name, so it ends the event that LogEvent started when the
			// event is timed.
			SingletonBehaviour<FlurryAdapterBehaviour>.Instance.EndTimedEvent(_eventName);
		}
	}
}
