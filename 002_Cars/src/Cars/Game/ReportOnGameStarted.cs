/*
 * Turns the game's GameStarted event into a monitor report with empty arguments. It subscribes in
 * Start and unsubscribes in OnDestroy while the game still exists.
 */
using System;
using UnityEngine;

namespace Cars.Game
{
	public class ReportOnGameStarted : ModulePresentationV2.AbstractMonitorBehaviour 
	{
		[SerializeField]
		private AbstractGameBehaviour _game = default(AbstractGameBehaviour);
		
		void Start()
		{
			_game.GameStarted += _game_GameStarted;
		}
		
		void _game_GameStarted (object sender, EventArgs e)
		{
			OnReported(EventArgs.Empty);
		}

		void OnDestroy()
		{
			if (_game != null)
			{
				_game.GameStarted -= _game_GameStarted;
			}
		}
	}
}
