/*
 * Turns the game's GameQuit event into a monitor report with empty arguments. It subscribes in
 * Start and unsubscribes in OnDestroy while the game still exists.
 */
using System;
using UnityEngine;

namespace Cars.Game
{
	public class ReportOnGameQuit : ModulePresentationV2.AbstractMonitorBehaviour 
	{
		[SerializeField]
		private AbstractGameBehaviour _game = default(AbstractGameBehaviour);
		
		void Start()
		{
			_game.GameQuit += _game_GameQuit;
		}
		
		void _game_GameQuit (object sender, EventArgs e)
		{
			OnReported(EventArgs.Empty);
		}

		void OnDestroy()
		{
			if (_game != null)
			{
				_game.GameQuit -= _game_GameQuit;
			}
		}
	}
}
