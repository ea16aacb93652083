/*
 * Runs a round of car repairs. A countdown reporter triggers StartGame, which loads one strategy
 * from the list and hands it to the repair icon spawner. Update then spawns cars into free lanes
 * on a timer. Each car that leaves a lane, whether it succeeded or failed, calls back into
 * LaneRepairsEnded. That method counts the car off and either ends the game on too many failures
 * or moves to the next strategy once the current one's cars are done. ResetGameData and
 * _pendingReset keep late lane callbacks and timers from acting after the game ends, until
 * StartGame runs again.
 */
using Cars.Game;
using Cars.TutorialSystem;
using ModulePresentationV2;
using Shared.Extensions;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cars.PitStopPanic
{
    public class PitStopPanicGameManagerBehaviour : AbstractGameBehaviour
    {
        public override event EventHandler<EventArgs> GameStarted;
        public override event EventHandler<EventArgs> Paused;
        public override event EventHandler<EventArgs> UnPaused;
        public override event EventHandler<EventArgs> Restarted;
        public override event EventHandler<EventArgs> GameQuit;
        public override event EventHandler<EventArgs> GameFinished;

        [SerializeField]
        private AbstractMonitorBehaviour _countdownCompleteReporter;

        [SerializeField]
        private List<PitStopPanicGameStrategy> _strategies = null;

        [SerializeField]
        private CarLanesManagerBehaviour _laneManager = null;

        [SerializeField]
        private RepairIconSpawnerTrayManagerBehaviour _repairIconSpawner;

        /// <summary>
        /// Failures at or above this count end the game. The check also runs after successful cars,
        /// so a value of zero ends the game when the first car leaves.
        /// </summary>
        [SerializeField]
        private int _gameOverLaneFailCount = 0;

        private int _totalRepairFailCount = 0;
        /// <summary>
        /// Cars still to finish in the current strategy. It counts down as each car leaves a lane,
        /// not as cars spawn.
        /// </summary>
        private int _numberOfCarsForStrategy = 0;
        /// <summary>
        /// Seconds that Update has gathered since the last spawn attempt.
        /// </summary>
        private float _carSpawnTime = 0.0f;
        /// <summary>
        /// Starts as the strategy's first-car delay and switches to the between-spawn delay after
        /// the first spawn attempt.
        /// </summary>
        private float _carSpawnDelay = 0.0f;
        private int _levelIndex;
        /// <summary>
        /// Set on reset so that lane callbacks, Update and SpawnCar do nothing until StartGame
        /// clears it.
        /// </summary>
        private bool _pendingReset = false;
        private int _numberOfCarsInPit = 0;

        /// <summary>
        /// Spawn attempts that found no free lane or a full pit. It goes down by one as cars leave.
        /// </summary>
        private int _carQueueWaitingToSpawn = 0;


        public override void StartGame()
        {
            _pendingReset = false;
            SetGameStrategy(_levelIndex);
            _repairIconSpawner.Initialize(this, _strategies[_levelIndex]);         
            _isPaused = false;
            GameStarted.Raise();
            _laneManager.Pause(false);

        }

        /// <summary>
        /// The List indexer throws ArgumentOutOfRangeException for an index outside the list.
        /// Resetting the timer and using the first-car delay makes Update wait FirstCarStartDelay
        /// before this strategy's first car.
        /// </summary>
        public void SetGameStrategy(int strategyIndex)
        {
            var strategy = _strategies[strategyIndex];
            _levelIndex = strategyIndex;
            _numberOfCarsForStrategy = strategy.TotalNumberOfCarsToSpawn;
            _carSpawnTime = 0.0f;
            _carSpawnDelay = strategy.FirstCarStartDelay;
        }

        private void Awake()
        {
            foreach (var lane in _laneManager.CarLanes)
            {
                lane.AnimateCarOutCompleted_Success += Lane_RepairsSucceeded;            
                lane.AnimateCarOutCompleted_Fail += Lane_RepairsFailed;
            }
        }

        public void AddGameStrategy(PitStopPanicGameStrategy strategy)
        {
            if (_strategies == null)
            {
                _strategies = new List<PitStopPanicGameStrategy>();
            }
            _strategies.Add(strategy);
        }

        public void ClearGameStrategies()
        {
            if (_strategies != null)
            {
                _strategies.Clear();
            }
        }

        /// <summary>
        /// Records the starting strategy and waits for the countdown reporter. The handler removes
        /// itself, so one report starts one game per subscription.
        /// </summary>
        public void CountdownStarted(int strategyIndex)
        {
            _countdownCompleteReporter.Reported += _countdownCompleteReporter_Reported;
            _levelIndex = strategyIndex;
        }

        private void _countdownCompleteReporter_Reported(object sender, EventArgs e)
        {
            if (_countdownCompleteReporter != null)
            {
                _countdownCompleteReporter.Reported -= _countdownCompleteReporter_Reported;
            }
            StartGame();
        }

        public override void Restart()
        {

        }

        /// <summary>
        /// Acts only on a change of state, so repeated calls with the same value pause the lanes
        /// again or raise events no more.
        /// </summary>
        public override void Pause(bool pause)
        {
            if (_isPaused != pause)
            {
                _isPaused = pause;
                _laneManager.Pause(pause);

                if (_isPaused)
                {
                    Paused.Raise(this, EventArgs.Empty);
                }
                else
                {
                    UnPaused.Raise(this, EventArgs.Empty);
                }
            }
        }

        private void Lane_RepairsSucceeded(object sender, EventArgs e)
        {
            if (_pendingReset)
            {
                return;
            }
            LaneRepairsEnded();
        }
        private void Lane_RepairsFailed(object sender, EventArgs e)
        {
            if (_pendingReset)
            {
                return;
            }
            _totalRepairFailCount += 1;
            LaneRepairsEnded();
        }

        /// <summary>
        /// Example: a strategy has 5 cars and MaxCarsAtOnce 2, and two cars are in the pit. When
        /// one leaves, remaining drops to 4 and the pit to 1. Since 1 &lt; 4, a replacement spawns
        /// at once rather than waiting for Update's timer.
        /// </summary>
        private void LaneRepairsEnded()
        {
            if (_pendingReset)
            {
                return;
            }
            _numberOfCarsInPit--;
            _numberOfCarsForStrategy--;

            if (_totalRepairFailCount >= _gameOverLaneFailCount)
            {
                EndGame();
            }
            else if (_numberOfCarsForStrategy == 0)
            {
                // SetGameStrategy puts the delay back to the first-car value. The SpawnCar call
                // right after it then switches the delay to the between-spawn value, so the first
                // car of a later strategy arrives immediately.
                _levelIndex++;
                if (_levelIndex >= _strategies.Count)
                {
                    EndGame();
                }
                else
                {
                    SetGameStrategy(_levelIndex);
                    _repairIconSpawner.SetSpawnerSettings(_strategies[_levelIndex]);
                    SpawnCar();
                }
            }
            else
            {
                if (_carQueueWaitingToSpawn > 0)
                {
                    _carQueueWaitingToSpawn -= 1;
                }
                if (_numberOfCarsInPit < _numberOfCarsForStrategy)
                {
                    SpawnCar();
                }
            }
        }

        public override void QuitGame()
        {
            ResetGameData();
            GameQuit.Raise(this, EventArgs.Empty);
        }

        /// <summary>
        /// Leaves _levelIndex and the strategy list as they are. CountdownStarted sets the index
        /// again for the next game.
        /// </summary>
        private void ResetGameData()
        {
            _totalRepairFailCount = 0;
            _carQueueWaitingToSpawn = 0;
            _numberOfCarsInPit = 0;
            _numberOfCarsForStrategy = 0;
            _carSpawnTime = 0.0f;
            _isPaused = true;
            _pendingReset = true;
            _laneManager.ResetLanes();
        }

        /// <summary>
        /// The menu's new-game buttons also call this, so GameFinished is raised whether the round
        /// was won, lost or abandoned.
        /// </summary>
        public void EndGame()
        {        
            ResetGameData();
            GameFinished.Raise(this, EventArgs.Empty);
        }

        /// <summary>
        /// An attempt that finds no free lane, or a pit already holding MaxCarsAtOnce cars, only
        /// raises the waiting counter. The car is tried again on the next timer tick or by
        /// LaneRepairsEnded.
        /// </summary>
        private void SpawnCar()
        {
            if (_isPaused)
            {
                return;
            }

            if (_pendingReset)
            {
                return;
            }

            var lane = _laneManager.GetNextAvailableLane();
            if (lane == null || _numberOfCarsInPit >= _strategies[_levelIndex].MaxCarsAtOnce)
            {
                _carQueueWaitingToSpawn += 1;
            }
            else
            {
                _numberOfCarsInPit += 1;
                _laneManager.ActivateCarLane(lane, _strategies[_levelIndex]);
            }

            // The first spawn is recognised because the delay still equals FirstCarStartDelay. If
            // a strategy uses the same value for both delays, this switch changes nothing.
            if (_carSpawnDelay.Equals(_strategies[_levelIndex].FirstCarStartDelay))
            {
                _carSpawnDelay = _strategies[_levelIndex].DelayBetweenCarSpawn;
            }

        }

        /// <summary>
        /// Example: with FirstCarStartDelay 2 and DelayBetweenCarSpawn 5, the first spawn comes
        /// once more than 2 seconds have built up. Later spawns come each time more than 5 seconds
        /// pass. The timer resets even when the attempt was only queued.
        /// </summary>
        private void Update()
        {
            if (!_isPaused && !_pendingReset)
            {
                if (_numberOfCarsInPit < _numberOfCarsForStrategy)
                {
                    _carSpawnTime += Time.deltaTime;
                    if (_carSpawnTime > _carSpawnDelay)
                    {
                        SpawnCar();
                        _carSpawnTime = 0.0f;
                    }
                }
            }
        }

        /// <summary>
        /// Detaches the handlers added in Awake. The null check covers a lane manager that was
        /// destroyed first.
        /// </summary>
        private void OnDestroy()
        {
            if (_laneManager != null)
            {
                foreach (var lane in _laneManager.CarLanes)
                {
                    lane.AnimateCarOutCompleted_Success -= Lane_RepairsSucceeded;
                    lane.AnimateCarOutCompleted_Fail -= Lane_RepairsFailed;
                }
            }
        }
    }
}
