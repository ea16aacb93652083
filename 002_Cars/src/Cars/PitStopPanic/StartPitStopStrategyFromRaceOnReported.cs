/*
 * Builds and starts a single pit stop game when the monitor reports. The number of repairs scales
 * with how close the player came to the track's collision and distance pit thresholds. While that
 * game is paused, the race is paused too. `_raceManager` is assigned only on a report, so the
 * pause handlers rely on a report having come first.
 */
using Cars.Racing;
using ModulePresentationV2;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cars.PitStopPanic
{
    public class StartPitStopStrategyFromRaceOnReported : MonoBehaviour
    {
        [SerializeField]
        AbstractMonitorBehaviour _monitor;
        [SerializeField]
        Cars.UI.DriveScene.DriveSceneDataContainerBehaviour _driveSceneContainer;
        [SerializeField]
        PitStopPanicGameManagerBehaviour _gameManager;
        /// <summary>
        /// Each entry pairs a repair type with how many of it to queue at full scale, meaning the
        /// threshold was reached.
        /// </summary>
        [SerializeField]
        RepairTypeAmmount[] _collisionRepairs;
        [SerializeField]
        RepairTypeAmmount[] _drivingDistanceRepairs;

        RaceManagerBehaviour _raceManager;
        PitStopPanicGameStrategy _strategy;

        List<RepairType> _repairs;

        void Awake()
        {
            _gameManager.Paused += _gameManager_Paused;
            _gameManager.UnPaused += _gameManager_UnPaused;
            _monitor.Reported += _monitor_Reported;
        }

        void _monitor_Reported(object sender, EventArgs e)
        {
            _raceManager = _driveSceneContainer.RaceManager;
            CreateGameStrategy();
            // Any earlier strategies are replaced, so the new one sits at index 0 and is selected
            // before the game starts.
            _gameManager.ClearGameStrategies();
            _gameManager.AddGameStrategy(_strategy);
            _gameManager.SetGameStrategy(0);
            _gameManager.StartGame();
        }

        void CreateGameStrategy()
        {
            // Ratio of actual collisions to the pit threshold, e.g. 3 collisions with threshold 6
            // gives 0.5; a threshold of zero, which never calls a pit, gives zero repairs.
            float collisionScalar = _raceManager.TrackData.NumberOfCollisionsForPit <= 0 ? 0 : (float)_raceManager.PlayerCollisionCount / (float)_raceManager.TrackData.NumberOfCollisionsForPit;
            // Same ratio for distance.
            float drivingDistanceScalar = _raceManager.TrackData.DistanceToPit <= 0 ? 0 : (float)_raceManager.DistanceSinceLastPit / (float)_raceManager.TrackData.DistanceToPit;

            // A fresh list on each report, so repairs from an earlier pit stop do not accumulate.
            _repairs = new List<RepairType>();
            AddRepairTypes(_collisionRepairs, collisionScalar);
            AddRepairTypes(_drivingDistanceRepairs, drivingDistanceScalar);
            _strategy = new PitStopPanicGameStrategy(1, 1, 2f, 0f, 0f, 0f, .6f, 0, _repairs);
        }

        void AddRepairTypes(RepairTypeAmmount[] list, float scalar)
        {
            // Going past a threshold counts as full scale; a zero scale adds nothing.
            scalar = Mathf.Clamp(scalar, 0, 1f);
            if (scalar <= 0)
            {
                return;
            }
            for (int i = 0; i < list.Length; i++)
            {
                // Truncates toward zero. For example, a scale of 0.5 with 3 repairs queues 1, and
                // small counts at low scales can round away entirely.
                AddRepair(list[i].RepairType, (int)(scalar * (float)list[i].NumberOfRepairs));
            }
        }

        void AddRepair(RepairType type, int count)
        {
            for (int i = 0; i < count; i++)
            {
                _repairs.Add(type);
            }
        }

        void _gameManager_Paused(object sender, EventArgs e)
        {
            _raceManager.Pause(true);
        }

        void _gameManager_UnPaused(object sender, EventArgs e)
        {
            _raceManager.Pause(false);
        }

        void OnDestroy()
        {
            if (_monitor != null)
            {
                _monitor.Reported -= _monitor_Reported;
            }

            if (_gameManager != null)
            {
                _gameManager.Paused -= _gameManager_Paused;
                _gameManager.UnPaused -= _gameManager_UnPaused;
            }

            _repairs = null;
        }

        [Serializable]
        class RepairTypeAmmount
        {
            public RepairType RepairType;
            public int NumberOfRepairs;
        }
    }
}
