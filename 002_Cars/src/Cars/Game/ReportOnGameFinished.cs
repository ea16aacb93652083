/*
 * Turns the game's GameFinished event into a monitor report with empty arguments. It subscribes in
 * Start and unsubscribes in OnDestroy while the game still exists.
 */
using System;
using UnityEngine;

namespace Cars.Game
{
	public class ReportOnGameFinished : ModulePresentationV2.AbstractMonitorBehaviour 
	{
		[SerializeField]
		private AbstractGameBehaviour _game = default(AbstractGameBehaviour);
		
		void Start()
		{
			_game.GameFinished += _game_GameFinished;
		}
		
		void _game_GameFinished (object sender, EventArgs e)
		{
			OnReported(EventArgs.Empty);
		}

		void OnDestroy()
		{
			if (_game != null)
			{
				_game.GameFinished -= _game_GameFinished;
			}
		}
	}
}
