/*
 * Turns the game's UnPaused event into a monitor report with empty arguments. It subscribes in
 * Start and unsubscribes in OnDestroy while the game still exists.
 */
using System;
using UnityEngine;

namespace Cars.Game
{
	public class ReportOnGameUnPaused : ModulePresentationV2.AbstractMonitorBehaviour 
	{
		[SerializeField]
		private AbstractGameBehaviour _game = default(AbstractGameBehaviour);
		
		void Start()
		{
			_game.UnPaused += _game_UnPaused;
		}
		
		void _game_UnPaused (object sender, EventArgs e)
		{
			OnReported(EventArgs.Empty);
		}

		void OnDestroy()
		{
			if (_game != null)
			{
				_game.UnPaused -= _game_UnPaused;
			}
		}
	}
}
