/*
 * Moves the player from location updates pushed by a speed data provider rather than from frame
 * updates. Each allowed update adds a velocity derived from the distance between the previous and
 * current location, scaled by the boost multiplier. DriveUpdate, called each frame by the manager,
 * checks the finish and counts down maneuver boosts. Pause and Resume control whether location
 * updates move the racer.
 */
using Cars.Sensors.DataProviders;
using System;
using UnityEngine;

namespace Cars.Racing.Racer
{
	public class PlayerRacer : AbstractRacer
	{
		public override float Velocity => _velocity;
		public float BoostTime => _totalBoostTime;

		private SpeedDataProviderBehaviour _locatorProvider;

		private float _velocity;
		private float _boostTimer;
		private bool _allowLocatorUpdates;

		private float _totalBoostTime;
		private float _speedMultiplier = 1;

		public override event EventHandler<EventArgs> FinishedRace;

		public PlayerRacer(SpeedDataProviderBehaviour locatorProvider)
		{
			_locatorProvider = locatorProvider;
			_locatorProvider.LocatorUpdated += LocatorProvider_LocatorUpdated;
		}

		private void LocatorProvider_LocatorUpdated(object sender, LocatorDataEventArgs e)
		{
			if (!_hasFinishedRace && _allowLocatorUpdates)
			{
				// Example: a move of 0.5 units with a multiplier of 1.5 gives a velocity of 7.5,
				// which is added to the position directly, without Time.deltaTime.
				_velocity = (e.CurrentLocation - e.PrevLocation).magnitude * 10f * _speedMultiplier;
				_trackPosition += _velocity;

				//Sometimes the speed data is broken?? 
				if (float.IsPositiveInfinity(_trackPosition))
					_trackPosition = 0;
			}
		}

		public override void Reset()
		{
			_velocity = 0;
			_boostTimer = 0;
			_totalBoostTime = 0;
			_trackPosition = 0;
			_hasFinishedRace = false;

			_allowLocatorUpdates = false;
		}

		public override void DriveUpdate(float trackLength)
		{
			if (!_hasFinishedRace)
			{
				//Finish race
				if (_trackPosition > trackLength)
				{
					_hasFinishedRace = true;
					_boostTimer = 0;
					_speedMultiplier = 1;

					FinishedRace.Raise(this, EventArgs.Empty);
				}
				else
				{
					// The timer never drops below zero. Once it runs out the multiplier returns to
					// 1, and boosted time accumulates only while the timer is positive.
					_boostTimer = Mathf.Clamp(_boostTimer - Time.deltaTime, 0, float.MaxValue);

					if (_boostTimer <= 0)
					{
						_speedMultiplier = 1;
					}
					else
					{
						_totalBoostTime += Time.deltaTime;
					}
				}
			}
		}

		/// <summary>
		/// The timer adds boostTime on each maneuver, so two 2-second boosts last 4 seconds.
		/// </summary>
		public void ManeuverDetectedSpeedBoost(float multiplier, float boostTime)
		{
			_boostTimer += boostTime;
			_speedMultiplier = multiplier;
		}

		public void Pause()
		{
			_allowLocatorUpdates = false;
		}

		public void Resume()
		{
			_allowLocatorUpdates = true;
		}

		public void StartBoost(float multiplier)
		{
			_speedMultiplier = multiplier;
		}

		/// <summary>
		/// Keeps the multiplier while a maneuver boost is still running.
		/// </summary>
		public void StopBoost()
		{
			if (_boostTimer <= 0)
				_speedMultiplier = 1;
		}

		private void OnDestroy()
		{
			if (_locatorProvider != null)
				_locatorProvider.LocatorUpdated -= LocatorProvider_LocatorUpdated;
		}
	}
}
