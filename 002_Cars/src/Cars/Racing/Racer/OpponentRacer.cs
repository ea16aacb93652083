/*
 * Drives a computer-controlled racer at the speed its racing strategy returns each frame, scaled
 * by Time.deltaTime.
 */
using Cars.Racing.RacingStrategy;
using System;
using UnityEngine;

namespace Cars.Racing.Racer
{
	public class OpponentRacer : AbstractRacer
	{
		public override float Velocity => _currentVelcotiy;
		public OpponentRaceData RacerData => _opponentData;

		private OpponentRaceData _opponentData;
		private AbstractRacingStrategy _racingStrategy;

		private float _currentVelcotiy;

		public override event EventHandler<EventArgs> FinishedRace;

		public OpponentRacer(OpponentRaceData data)
		{
			_opponentData = data;
			_racingStrategy = RacingStrategyFactory.BuildStrategy(data.RacingStrategyData);
		}
		public override void DriveUpdate(float trackLength)
		{
			if (!_hasFinishedRace)
			{
				// The finish is checked before moving, so crossing trackLength is reported on the
				// following call: from 99.5 with a length of 100 the racer moves past, then
				// finishes next frame.
				if (_trackPosition >= trackLength)
				{
					_hasFinishedRace = true;

					FinishedRace.Raise(this, EventArgs.Empty);
				}
				else
				{
					_currentVelcotiy = _racingStrategy.GetSpeed(this, trackLength);
					_trackPosition += _currentVelcotiy * Time.deltaTime;
				}
			}
		}

		/// <summary>
		/// Allows the same racer to race again from the start.
		/// </summary>
		public override void Reset()
		{
			_hasFinishedRace = false;
			_trackPosition = 0;
			_currentVelcotiy = 0;

			if(_racingStrategy != null)
				_racingStrategy.Reset();
		}
	}
}
