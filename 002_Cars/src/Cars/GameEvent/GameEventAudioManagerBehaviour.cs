/*
 * Plays audio for one game event at a time. Awake subscribes to every listed event. The first
 * trigger whose sender is a GameEventAudioBehaviour becomes active and plays. Triggers that arrive
 * while it is active are dropped, not queued, until its AudioClipFinished clears the active event.
 */
using System;
using UnityEngine;

namespace Cars.GameEvent
{
	public class GameEventAudioManagerBehaviour : UnityEngine.MonoBehaviour 
	{
		[SerializeField]
		private AbstractGameEventBehaviour[] _gameEvents = default(AbstractGameEventBehaviour[]);
		
		private GameEventAudioBehaviour _activeGameEvent = null;

		void Awake()
		{
			RegisterAudioEventReactions();
		}
		
		void Handle_EventTriggered (object sender, EventArgs e)
		{
			if (_activeGameEvent != null)
			{
				return;
			}
			
			// A sender of any other type leaves the field null, so that trigger is ignored and the
			// next one can still play.
			_activeGameEvent = sender as GameEventAudioBehaviour;
			
			if (_activeGameEvent != null)
			{
				_activeGameEvent.AudioClipFinished += _activeAudioReaction_AudioClipFinished;
				_activeGameEvent.PlayAudio();
			}			
		}
		
		void _activeAudioReaction_AudioClipFinished (object sender, EventArgs e)
		{
			_activeGameEvent.AudioClipFinished -= _activeAudioReaction_AudioClipFinished;
			_activeGameEvent = null;
		}
		
		private void RegisterAudioEventReactions()
		{
			for (int i = 0; i < _gameEvents.Length; i++)
			{
				_gameEvents[i].EventTriggered += Handle_EventTriggered;
			}
		}
		
		void UnRegisterAudioEventReactions()
		{
			// Also removes the finish handler of a clip that is still playing when this component
			// is destroyed.
			if (_activeGameEvent != null)
			{
				_activeGameEvent.AudioClipFinished -= _activeAudioReaction_AudioClipFinished;
			}
			
			for (int i = 0; i < _gameEvents.Length; i++)
			{
				if (_gameEvents[i] != null)
				{
					_gameEvents[i].EventTriggered -= Handle_EventTriggered;
				}
			}
		}
		
		void OnDestroy()
		{
			UnRegisterAudioEventReactions();
		}
	}
}
