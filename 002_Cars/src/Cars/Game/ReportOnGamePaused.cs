/*
 * Turns the game's Paused event into a monitor report with empty arguments. It subscribes in Start
 * and unsubscribes in OnDestroy while the game still exists.
 */
using System;
using UnityEngine;

namespace Cars.Game
{
	public class ReportOnGamePaused : ModulePresentationV2.AbstractMonitorBehaviour 
	{
		[SerializeField]
		private AbstractGameBehaviour _game = default(AbstractGameBehaviour);
		
		void Start()
		{
			_game.Paused += _game_Paused;
		}
		
		void _game_Paused (object sender, EventArgs e)
		{
			OnReported(EventArgs.Empty);
		}

		void OnDestroy()
		{
			if (_game != null)
			{
				_game.Paused -= _game_Paused;
			}
		}
	}
}
