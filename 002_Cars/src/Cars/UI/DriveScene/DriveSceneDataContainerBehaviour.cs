/*
 * Per-object facade over the DriveSceneDataBehaviour singleton, which it caches in Awake. Every
 * property reads from and writes to that shared instance, so all containers see the same values.
 * Only setting DriveSceneState raises DriveSceneStateUpdated; the other setters change state
 * silently. Accessing any property before Awake runs finds no cached instance.
 */
using System;
using Cars.Racing;
using UnityEngine;

namespace Cars.UI.DriveScene
{
    public class DriveSceneDataContainerBehaviour : MonoBehaviour, IDriveSceneData
    {
        public event EventHandler<DriveSceneStateUpdatedEventArgs> DriveSceneStateUpdated;

        public DriveState DriveSceneState
        {
            get
            {
                return _stateManager.DriveSceneState;
            }
            set
            {
                _stateManager.DriveSceneState = value;
                // Raised after the value is stored, on every assignment, even when the value is
                // unchanged.
                DriveSceneStateUpdated.Raise(this,
                                             new DriveSceneStateUpdatedEventArgs()
                                             {
                                                 DriveState = value
                                             });
            }
        }

        public GpsState GpsState
        {
            get
            {
                return _stateManager.GpsState;
            }
            set
            {
                _stateManager.GpsState = value;
            }
        }

        public TrackDataScriptableObject TrackData
        {
            get
            {
                return _stateManager.TrackData;
            }
            set
            {
                _stateManager.TrackData = value;
            }
        }

        public RaceManagerBehaviour RaceManager
        {
            get
            {
                return _stateManager.RaceManager;
            }
            set
            {
                _stateManager.RaceManager = value;
            }
        }

        private IDriveSceneData _stateManager;

        private void Awake()
        {
            _stateManager = DriveSceneDataBehaviour.Instance;
        }
    }
}
