/*
 * Runs a single race. SetTrackData builds the player racer plus one opponent per track entry and
 * subscribes to their finish events. StartGame then resets the pit counters, resumes the player
 * and subscribes to the pit-stop, collision and maneuver detectors, so SetTrackData has to be
 * called first. Each Update, while racing and unpaused, moves every unfinished racer and then
 * updates the pit bookkeeping, which can raise PitStopRequired. The first finisher becomes the
 * winner, and the race ends at once unless the player is in the pit, in which case it ends when
 * the pit stop ends. OnDisable clears this state and unsubscribes.
 */
using Cars.Driving.ManeuverDetectors;
using Cars.Racing.Racer;
using Cars.Sensors.DataProviders;
using Cars.UI.DriveScene;
using DG.Tweening;
using I2.Loc;
using ModulePresentationV2;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Cars.Racing
{
	public class RaceManagerBehaviour : Game.AbstractGameBehaviour
	{
		public int PlayerCollisionCount => _playerCollisionCount;
		public int DistanceSinceLastPit => _distanceSinceLastPit;

		public TrackDataScriptableObject TrackData => _trackData;
		public float TrackLength => _trackData.TrackLength;

		public PlayerRacer Player => _player;
		public List<AbstractRacer> Racers => _racers;

		public AbstractRacer WinningRacer => _winningRacer;

		public bool IsRacing => _racing;
		public bool InPit => _inPit;

		[SerializeField] private DriveSceneDataContainerBehaviour _driveSceneData;

		[SerializeField] private SpeedDataProviderBehaviour _speedDataProvider;
		[SerializeField] private AbstractModuleFactoryBehaviour _pitStopModuleFactory;

		/// <summary>
		/// Minimum gap in seconds between two PitStopRequired raises, measured against Time.time.
		/// </summary>
		[SerializeField] private float _timeBetweenPitNotifications;

		/// <summary>
		/// Fraction of either pit threshold at which a pit is reported: with 0.8 and a
		/// DistanceToPit of 1000, reports start once 800 units have been driven since the last pit.
		/// </summary>
		[SerializeField] private float _pitReportPercentage = 0.8f;

		[SerializeField] private AbstractManeuverDetectorBehaviour _collisionDetector;
		/// <summary>
		/// Only detectors whose ManeuverType appears in the track's ManeuverData are subscribed, in
		/// RegisterEventHandlers.
		/// </summary>
		[SerializeField] private AbstractManeuverDetectorBehaviour[] _maneuverDetectors;

		[SerializeField] private Text _pauseTitleText;

		private PlayerRacer _player;
		private AbstractRacer _winningRacer;
		private List<AbstractRacer> _racers;
		private TrackDataScriptableObject _trackData;

		private bool _racing;
		private bool _inPit;

		/// <summary>
		/// Player track position at the previous pit update; the difference from the current
		/// position is added to the distance since the last pit.
		/// </summary>
		private float _playerLastPosition;

		private int _playerCollisionCount;
		private int _distanceSinceLastPit;
		/// <summary>
		/// Time.time, in whole seconds, after which the next pit notification may fire; at 0 the
		/// first one can fire immediately.
		/// </summary>
		private int _nextPitNotificationTime;

		public event EventHandler<EventArgs> TrackDataSet;

		public event EventHandler<EventArgs> OpponentWins;
		public event EventHandler<EventArgs> PlayerWins;

		public event EventHandler<EventArgs> PitStopRequired;

		public event EventHandler<ManeuverDetectedEventArgs> BonusManeuverExecuted;

		public override event EventHandler<EventArgs> GameStarted;
		public override event EventHandler<EventArgs> Paused;
		public override event EventHandler<EventArgs> UnPaused;
		public override event EventHandler<EventArgs> Restarted;
		public override event EventHandler<EventArgs> GameQuit;
		public override event EventHandler<EventArgs> GameFinished;

		/// <summary>
		/// Rebuilds the racer list with the player at index 0. The player is paused at once so
		/// location updates cannot move it before StartGame.
		/// </summary>
		public void SetTrackData(TrackDataScriptableObject trackData)
		{
			_trackData = trackData;

			_racers = new List<AbstractRacer>();
			_winningRacer = null;
			_player = new PlayerRacer(_speedDataProvider);
			_player.Pause();
			_racers.Add(_player);
			_player.FinishedRace += Handle_FinishedRace;

			_pauseTitleText.text = ScriptLocalization.Get(_trackData.TrackName);

			for (int i = 0; i < _trackData.OpponentData.Length; i++)
			{
				_racers.Add(new OpponentRacer(_trackData.OpponentData[i]));
				// The opponent just added is the last entry, so its finish event is subscribed
				// here.
				_racers[_racers.Count - 1].FinishedRace += Handle_FinishedRace;
			}

			TrackDataSet.Raise();
		}

		public void StartPitStop()
		{
			_pitStopModuleFactory.Show();
		}

		private void _pitStopModuleFactory_Started(object sender, EventArgs e)
		{
			_inPit = true;
		}

		/// <summary>
		/// The end of a pit stop resets both pit counters. If a racer finished during the stop, the
		/// race was left running and is finished here.
		/// </summary>
		private void _pitStopModuleFactory_Ended(object sender, ModuleFactoryEndedEventArgs e)
		{
			_inPit = false;
			_distanceSinceLastPit = 0;
			_playerCollisionCount = 0;

			if (_winningRacer != null)
				FinishRace();
		}

		/// <summary>
		/// Collisions count only while racing, unpaused and before the player finishes.
		/// </summary>
		private void _collisionDetector_ManeuverDetected(object sender, ManeuverDetectedEventArgs e)
		{
			if (!_player.HasFinishedRace && !_isPaused && _racing)
				_playerCollisionCount++;
		}

		/// <summary>
		/// Example: with NumberOfCollisionsForPit at 5, four collisions give 0.8, which meets the
		/// default 0.8 threshold. A threshold of zero or less yields a ratio of 0, which avoids a
		/// division by zero.
		/// </summary>
		private bool IsPitRequired()
		{
			bool racerCanPit = !_player.HasFinishedRace && !_inPit;
			float collisionPercentage = _trackData.NumberOfCollisionsForPit <= 0 ? 0 : Mathf.Clamp((float)_playerCollisionCount / (float)_trackData.NumberOfCollisionsForPit, 0, 1);
			float distancePercentage = _trackData.DistanceToPit <= 0 ? 0 : (float)DistanceSinceLastPit / (float)_trackData.DistanceToPit;
			distancePercentage = Mathf.Clamp(distancePercentage, 0, 1);

			return racerCanPit && (distancePercentage >= _pitReportPercentage || collisionPercentage >= _pitReportPercentage);
		}

		private void RegisterEventHandlers()
		{
			_pitStopModuleFactory.Started += _pitStopModuleFactory_Started;
			_pitStopModuleFactory.Ended += _pitStopModuleFactory_Ended;

			_collisionDetector.ManeuverDetected += _collisionDetector_ManeuverDetected;

			for (int i = 0; i < _trackData.ManeuverData.Length; i++)
			{
				for (int j = 0; j < _maneuverDetectors.Length; j++)
				{
					if (_trackData.ManeuverData[i].ManeuverType == _maneuverDetectors[j].ManeuverType)
					{
						_maneuverDetectors[j].ManeuverDetected += Handle_ManeuverDetected;
					}
				}
			}
		}

		private void UpdatePitData()
		{
			_distanceSinceLastPit += (int)(_player.TrackPosition - _playerLastPosition);
			_playerLastPosition = _player.TrackPosition;

			// Pit reports repeat at most once per _timeBetweenPitNotifications while the condition
			// holds.
			if(IsPitRequired() && Time.time > _nextPitNotificationTime)
			{
				PitStopRequired.Raise(this, EventArgs.Empty);
				_nextPitNotificationTime = (int)(Time.time + _timeBetweenPitNotifications);
			}
		}

		/// <summary>
		/// Racers move first and pit data is updated afterwards, so the distance delta includes
		/// this frame's movement.
		/// </summary>
		private void UpdateRacers()
		{
			if (!_racing || _isPaused)
				return;

			for (int i = 0; i < _racers.Count; i++)
			{
				if (!_racers[i].HasFinishedRace)
					_racers[i].DriveUpdate(TrackLength);
			}

			UpdatePitData();
		}

		/// <summary>
		/// The first finisher is recorded as winner; a later finisher, in the same frame or while
		/// the player is in the pit, changes nothing.
		/// </summary>
		private void Handle_FinishedRace(object sender, EventArgs e)
		{
			if (_winningRacer != null)
				return;

			_winningRacer = sender as AbstractRacer;

			if (_winningRacer is PlayerRacer)
				PlayerWins.Raise(this, EventArgs.Empty);
			else
				OpponentWins.Raise(this, EventArgs.Empty);

			// While the player is in the pit, FinishRace is deferred to the pit end handler.
			if (!_inPit)
				FinishRace();
		}

		private void Update()
		{
			if (_racing && !_isPaused)
				UpdateRacers();
		}

		/// <summary>
		/// Stops Update from moving racers and hands the track data and this manager to the drive
		/// scene data before GameFinished is raised, so listeners can read them.
		/// </summary>
		public void FinishRace()
		{
			_racing = false;

			SetDriveSceneData();

			GameFinished.Raise(this, EventArgs.Empty);
		}

		/// <summary>
		/// Drops every race reference, so SetTrackData must run again before the next StartGame.
		/// </summary>
		private void OnDisable()
		{
			_racing = false;
			_isPaused = false;

			_racers = null;
			_player = null;
			_trackData = null;
			_winningRacer = null;

			UnRegisterEventHandlers();
		}

		private void SetDriveSceneData()
		{
			_driveSceneData.TrackData = _trackData;
			_driveSceneData.RaceManager = this;
		}

		private void Handle_ManeuverDetected(object sender, ManeuverDetectedEventArgs e)
		{
			if (!_racing || _isPaused)
				return;

			// The boost durations of repeated maneuvers add up, while the multiplier is replaced
			// by the latest one.
			_player.ManeuverDetectedSpeedBoost(_trackData.ManeuverSpeedMultiplier, _trackData.ManeuverBoostTime);

			BonusManeuverExecuted.Raise(this, e);
		}

		private void UnRegisterEventHandlers()
		{
			if (_pitStopModuleFactory != null)
			{
				_pitStopModuleFactory.Started -= _pitStopModuleFactory_Started;
				_pitStopModuleFactory.Ended -= _pitStopModuleFactory_Ended;
			}

			if(_collisionDetector != null)
				_collisionDetector.ManeuverDetected -= _collisionDetector_ManeuverDetected;

			for (int i = 0; i < _maneuverDetectors.Length; i++)
			{
				if(_maneuverDetectors[i] != null)
					_maneuverDetectors[i].ManeuverDetected -= Handle_ManeuverDetected;
			}
		}

		/// <summary>
		/// Outside a race only the flag changes. During a race the player's location updates are
		/// stopped or resumed, and Paused and UnPaused are not raised while the player is in the
		/// pit.
		/// </summary>
		public override void Pause(bool pause)
		{
			_isPaused = pause;

			if(pause && _racing)
			{
				if (_player != null)
					_player.Pause();

				if (!_inPit)
					Paused.Raise(this, EventArgs.Empty);
			}
			else if(_racing)
			{
				_player.Resume();

				if (!_inPit)
					UnPaused.Raise(this, EventArgs.Empty);
			}
				
		}

		/// <summary>
		/// Ignored while a race is already running.
		/// </summary>
		public override void StartGame()
		{
			if (!_racing)
			{
				_driveSceneData.RaceManager = this;
				_playerCollisionCount = 0;
				_distanceSinceLastPit = 0;
				_playerLastPosition = 0;

				_racing = true;
				// A pause pressed before the start is dropped: the race starts running.
				_isPaused = false;
				_player.Resume();

				RegisterEventHandlers();

				GameStarted.Raise(this, EventArgs.Empty);
			}
		}
		/// <summary>
		/// Restart does nothing.
		/// </summary>
		public override void Restart() { }

		public override void QuitGame()
		{
			GameQuit.Raise(this, EventArgs.Empty);
		}
	}
}
