/*
 * Plays a random animation from the configured category when the assigned monitor reports, only
 * while the component is enabled and only with probability _chanceToPlay.
 */
using System;
using UnityEngine;

using ModulePresentationV2;
using ModulePresentationV2.Game;

namespace Cars.Animation
{
	public class PlayRandomAnimationOnReportedBehaviour : AbstractRandomAnimationPlayerBehaviour
	{
		[SerializeField]
		bool _shouldQueue;
		[SerializeField]
		AbstractMonitorBehaviour _monitor;
		[SerializeField]
		float _chanceToPlay = 1.0f;
		
		void OnEnable()
		{
			_monitor.Reported += _monitor_Reported;
		}

		void _monitor_Reported(object sender, EventArgs e)
		{
			// Random.value lies in 0 to 1, so with 0.25 about a quarter of reports play; at 1 or
			// above the roll is skipped and every report plays.
			if(_chanceToPlay < 1.0f)
			{
				var randomChance = UnityEngine.Random.value;
				if(randomChance > _chanceToPlay)
				{
					return;
				}
			}

			PlayAnimation(_shouldQueue);
		}

		void OnDisable()
		{
			if(_monitor != null)
			{
				_monitor.Reported -= _monitor_Reported;
			}
		}
	}
}
