/*
 * Forwards every IFlurryAdapter member unchanged to the FlurryAdapterBehaviour singleton fetched
 * in Awake, so other components can hold a serialized reference to this component rather than to
 * the singleton.
 */
using Analytics.SytavanStats;
using System.Collections.Generic;
using UnityEngine;

namespace Analytics.SytavanStats
{
    public class FlurryContainerBehavior : MonoBehaviour, IFlurryAdapter
    {
        IFlurryAdapter _flurryAdapter;
        
        public string ApiKey { get { return _flurryAdapter.ApiKey; } set { _flurryAdapter.ApiKey = value; } }
        public bool LogCrashes { get { return _flurryAdapter.LogCrashes; } set { _flurryAdapter.LogCrashes = value; } }
        
        void Awake()
        {
            // Any member used before this runs dereferences an unset field.
            _flurryAdapter = SingletonBehaviour<FlurryAdapterBehaviour>.Instance;
        }
        public void StartSession()
        {
            _flurryAdapter.StartSession();
        }

        public void LogEvent(string name, bool isTimed)
        {
            _flurryAdapter.LogEvent(name, isTimed);
        }

        public void EndTimedEvent(string name)
        {
            _flurryAdapter.EndTimedEvent(name);
        }

		public void LogParameterizedEvent(string name, Dictionary<string, string> parameters, bool isTimed)
		{
			_flurryAdapter.LogParameterizedEvent (name, parameters, isTimed);
		}

        public void SetUserId(string userId)
        {
            _flurryAdapter.SetUserId(userId);
        }
    }
}
