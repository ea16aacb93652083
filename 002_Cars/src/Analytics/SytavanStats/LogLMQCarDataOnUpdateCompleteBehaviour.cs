/*
 * When the update manager raises UpdatesComplete, reads the toy's MAC address, main-app corrupt
 * flag, Nordic, ST and animation versions and audio CRC from the version provider. It logs them as
 * one non-timed parameterized Flurry event whose name comes from a serialized field that defaults
 * to LMQCarData. Subscription is added in Start and removed in OnDestroy.
 */
using Cars.ToyUpdate;
using System.Collections.Generic;
using System;
using UnityEngine;
using Cars.ToyData;

namespace Analytics.SytavanStats
{
	public class LogLMQCarDataOnUpdateCompleteBehaviour : MonoBehaviour
	{
		[SerializeField]
		FlurryContainerBehavior _flurryContainer;

		[SerializeField]
		UpdateManager _updateManager;

		[SerializeField]
		ToyDataVersionProviderBehaviourContainer _toyDataVersionProvider;

		[SerializeField]
		string _flurryEventName = "LMQCarData";

		void Start()
		{
			_updateManager.UpdatesComplete += _updateManager_UpdatesComplete;
		}

		void _updateManager_UpdatesComplete(object sender, System.EventArgs e)
		{
			// Each value except the MAC address is turned into a string with ToString, because
			// Flurry parameters are string to string.
			Dictionary<string, string> parameters = new Dictionary<string, string>()
			{
				{ "MacAddress", _toyDataVersionProvider.MacAddress }, 
				{ "MainAppCorrupt", _toyDataVersionProvider.MainAppCorrupt.ToString() }, 
				{ "NordicVersion", _toyDataVersionProvider.NordicVersion.ToString() }, 
				{ "StVersion", _toyDataVersionProvider.StVersion.ToString() }, 
				{ "AnimationVersion", _toyDataVersionProvider.AnimationVersion.ToString() }, 
				{ "AudioCRC", _toyDataVersionProvider.AudioCRC.ToString() }
			};

			_flurryContainer.LogParameterizedEvent(_flurryEventName, parameters, false);
		}

		void OnDestroy()
		{
			// Skips unsubscribing when no update manager is assigned.
			if (_updateManager != null)
			{
				_updateManager.UpdatesComplete -= _updateManager_UpdatesComplete;
			}
		}
	}
}
