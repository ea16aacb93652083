/*
 * Quits the game when any configured monitor reports. Start subscribes to each monitor, and
 * OnDestroy unsubscribes, skipping entries that have been destroyed.
 */
using System;
using UnityEngine;
using ModulePresentationV2;

namespace Cars.Game
{
	public class QuitGameOnReported : UnityEngine.MonoBehaviour 
	{
		[SerializeField]
		private AbstractMonitorBehaviour[] _monitors = default(AbstractMonitorBehaviour[]);
		
		[SerializeField]
		private AbstractGameBehaviour _game = default(AbstractGameBehaviour);
		
		void Start ()
		{
			for (int i = 0; i < _monitors.Length; i++)
			{
				_monitors[i].Reported += _monitor_Reported;
			}
		}
		
		void _monitor_Reported (object sender, EventArgs e)
		{
			// Sender and arguments are ignored, so every report, repeated ones included, calls
			// QuitGame again.
			_game.QuitGame();
		}

		void OnDestroy()
		{
			for (int i = 0; i < _monitors.Length; i++)
			{
				if (_monitors[i] != null)
				{
					_monitors[i].Reported -= _monitor_Reported;
				}
			}
		}
	}
}
