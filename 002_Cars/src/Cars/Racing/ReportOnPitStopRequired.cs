/*
 * Forwards the race manager's pit-stop-required event as this monitor's own report, so listeners
 * on Reported react when a pit stop is needed.
 */
using ModulePresentationV2;
using System;
using UnityEngine;

namespace Cars.Racing
{
	public class ReportOnPitStopRequired : AbstractMonitorBehaviour
	{
		[SerializeField]
		private RaceManagerBehaviour _raceManager;

		private void Start()
		{
			_raceManager.PitStopRequired += _raceManager_PitStopRequired;
		}

		private void _raceManager_PitStopRequired(object sender, EventArgs e)
		{
			OnReported(EventArgs.Empty);
		}

		private void OnDestroy()
		{
			if (_raceManager != null)
			{
				_raceManager.PitStopRequired -= _raceManager_PitStopRequired;
			}
		}
	} 
}
