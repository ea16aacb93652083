/*
 * Singleton store for drive-scene state: drive state, GPS state, track data and race manager. The
 * properties only read and write backing fields, with no validation or change events.
 * DriveSceneDataContainerBehaviour forwards to the singleton Instance.
 */
using Cars.Racing;

namespace Cars.UI.DriveScene
{
    public class DriveSceneDataBehaviour : SingletonBehaviour<DriveSceneDataBehaviour>, IDriveSceneData
    {

        public DriveState DriveSceneState
        {
            get
            {
                return _driveSceneState;
            }
            set
            {
                _driveSceneState = value;
            }
        }

        public GpsState GpsState
        {
            get
            {
                return _gpsState;
            }
            set
            {
                _gpsState = value;
            }
        }

        public TrackDataScriptableObject TrackData
        {
            get
            {
                return _raceData;
            }
            set
            {
                _raceData = value;
            }
        }

        public RaceManagerBehaviour RaceManager
        {
            get
            {
                return _raceManager;
            }
            set
            {
                _raceManager = value;
            }
        }

        private DriveState _driveSceneState;
        private GpsState _gpsState;
        private TrackDataScriptableObject _raceData;
        private RaceManagerBehaviour _raceManager;
    }
}
