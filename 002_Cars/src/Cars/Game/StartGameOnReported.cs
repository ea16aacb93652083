/*
 * Starts the game when any configured monitor reports. Start subscribes to each monitor, and
 * OnDestroy unsubscribes, skipping entries that have been destroyed.
 */
using System;
using UnityEngine;
using ModulePresentationV2;
using Cars.Game;

namespace Cars.Game
{
	public class StartGameOnReported : MonoBehaviour 
	{
		[SerializeField]
		private AbstractMonitorBehaviour[] _monitors = default(AbstractMonitorBehaviour[]);
		
		[SerializeField]
		private AbstractGameBehaviour _game = default(AbstractGameBehaviour);
		
		void Start ()
		{
			for (int i = 0; i < _monitors.Length; i++)
			{
				_monitors[i].Reported += Handle_Reported;
			}
		}
		
		void Handle_Reported (object sender, EventArgs e)
		{
			// Every report calls StartGame again, including repeated reports from the same
			// monitor.
			_game.StartGame();
		}

		void OnDestroy()
		{
			for (int i = 0; i < _monitors.Length; i++)
			{
				if (_monitors[i] != null)
				{
					_monitors[i].Reported -= Handle_Reported;
				}
			}
		}
	}
}
