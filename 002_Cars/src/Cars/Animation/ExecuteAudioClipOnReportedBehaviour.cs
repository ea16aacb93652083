/*
 * Plays the audio file at _startingSector once on the toy each time the assigned monitor reports.
 * It subscribes in Awake and unsubscribes in OnDestroy, so it still reacts while the component is
 * disabled.
 */
using System;
using UnityEngine;

using Cars.ToyAdapter;
using ModulePresentationV2;
using ModulePresentationV2.Game;
using Sytavan;

namespace Cars.Animation
{
	public class ExecuteAudioClipOnReportedBehaviour : MonoBehaviour
	{
		[SerializeField]
		LMQToyAdapterContainerBehaviour _toyAdapter;

		[SerializeField]
		AbstractMonitorBehaviour _monitor;

		[SerializeField]
		ushort _startingSector;
		
		void Awake()
		{
			_monitor.Reported += _monitor_Reported;
		}

		void _monitor_Reported(object sender, EventArgs e)
		{
			_toyAdapter.PlayAudioFile(_startingSector, AudioPlaybackMode.OneShot);
		}

		void OnDestroy()
		{
			if(_monitor != null)
			{
				_monitor.Reported -= _monitor_Reported;
			}
		}
	}
}
