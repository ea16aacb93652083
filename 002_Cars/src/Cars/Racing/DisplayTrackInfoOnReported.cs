/*
 * When the assigned monitor reports, fills the race info UI with the inspector-set track data and
 * turns it on. The handler is removed on destroy if the monitor still exists.
 */
using Cars.UI.DriveScene;
using ModulePresentationV2;
using System;
using UnityEngine;

namespace Cars.Racing
{
    public class DisplayTrackInfoOnReported : MonoBehaviour
    {
        [SerializeField]
        AbstractMonitorBehaviour _reporter;
        [SerializeField]
        RaceInfoUIBehaviour _raceUIBehaviour;
        [SerializeField]
        TrackDataScriptableObject _trackData;

        void Start()
        {
            _reporter.Reported += _reporter_Reported;
        }

        void _reporter_Reported(object sender, EventArgs e)
        {
            // Track info is set before `TurnOn`, so the panel appears already filled in.
            _raceUIBehaviour.SetTrackInfo(_trackData);
            _raceUIBehaviour.TurnOn();
        }

        void OnDestroy()
        {
            if (_reporter != null)
            {
                _reporter.Reported -= _reporter_Reported;
            }
        }
    }
}
