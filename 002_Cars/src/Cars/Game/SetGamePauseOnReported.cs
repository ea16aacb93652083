/*
 * Pauses or unpauses the game, as set by _pause, whenever any configured monitor reports,
 * optionally after a delay. Subscriptions are made in Start and removed in OnDestroy.
 */
using System;
using System.Collections;
using ModulePresentationV2;
using UnityEngine;


namespace Cars.Game
{
	public class SetGamePauseOnReported : UnityEngine.MonoBehaviour 
	{
		[SerializeField]
		private AbstractMonitorBehaviour[] _monitors = default(AbstractMonitorBehaviour[]);
		
		[SerializeField]
		private AbstractGameBehaviour _game = default(AbstractGameBehaviour);
		
		[SerializeField]
		private bool _pause = default(bool);

		[SerializeField]
		private float _delayPause = default(float);
		
		void Start ()
		{
			for (int i = 0; i < _monitors.Length; i++)
			{
				_monitors[i].Reported += Handle_Reported;
			}
		}
		
		void Handle_Reported (object sender, EventArgs e)
		{
			// Each report starts its own coroutine. With _delayPause at 0.5, two reports 0.2 s
			// apart call Pause twice, at 0.5 s and 0.7 s. A zero or negative delay applies at
			// once.
			if (_delayPause > 0)
			{
				StartCoroutine(PauseDelay());
			}
			else
			{
				_game.Pause(_pause);
			}
		}

		IEnumerator PauseDelay()
		{
			yield return new WaitForSeconds(_delayPause);
			_game.Pause(_pause);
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
