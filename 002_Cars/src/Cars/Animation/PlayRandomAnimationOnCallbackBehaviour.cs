/*
 * Plays a random animation from the configured category each time the assigned event wrapper
 * raises ReceivedEvent, listening only while the component is enabled. _shouldQueue decides
 * whether a request made during playback is queued or dropped.
 */
using System;
using UnityEngine;

using Cars.ToyAdapter;
using ModulePresentationV2.Game;
using Cars.SMConditions;

namespace Cars.Animation
{
	public class PlayRandomAnimationOnCallbackBehaviour : AbstractRandomAnimationPlayerBehaviour
	{
		[SerializeField]
		bool _shouldQueue;
		[SerializeField]
		EventHandlerWrapperBehaviour _eventWrapper;
		
		void OnEnable()
		{
			_eventWrapper.ReceivedEvent += _eventWrapper_ReceivedEvent;
		}

		void _eventWrapper_ReceivedEvent(object sender, EventArgs e)
		{
			PlayAnimation(_shouldQueue);
		}

		void OnDisable()
		{
			if(_eventWrapper != null)
			{
				_eventWrapper.ReceivedEvent -= _eventWrapper_ReceivedEvent;
			}
		}
	}
}
