/*
 * When the linked reporter reports, passes the track data currently shown by the race info UI to
 * the race manager. The subscription lasts from Start until the object is destroyed.
 */
using Cars.UI.DriveScene;
using UnityEngine;

namespace Cars.Racing
{
	public class SetTrackDataFromRaceInfoUIOnReportedBehaviour : MonoBehaviour
	{
		[SerializeField]
		private ModulePresentationV2.AbstractMonitorBehaviour _reporter;

		[SerializeField]
		private RaceInfoUIBehaviour _raceInfoUI;

		[SerializeField]
		private RaceManagerBehaviour _raceManager;

		private void Start()
		{
			_reporter.Reported += _reporter_Reported;
		}

		private void _reporter_Reported(object sender, System.EventArgs e)
		{
			_raceManager.SetTrackData(_raceInfoUI.DisplayedTrackData);
		}

		private void OnDestroy()
		{
			if (_reporter != null)
			{
				_reporter.Reported -= _reporter_Reported;
			}
		}
	} 
}
