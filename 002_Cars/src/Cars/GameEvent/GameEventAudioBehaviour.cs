/*
 * Relays a source game event as its own EventTriggered, with itself as sender, and plays a sound
 * on request. PlayAudio posts one randomly chosen ambient sound event on this game object with an
 * end-of-event callback. When that callback reports the end of the event, AudioClipFinished is
 * raised.
 */
using System;
using UnityEngine;

namespace Cars.GameEvent
{
	public class GameEventAudioBehaviour	: AbstractGameEventBehaviour 
	{
		[SerializeField]
		private AbstractGameEventBehaviour _event = default(AbstractGameEventBehaviour);
		
		[SerializeField]
		private AkAmbient[] _sounds = default(AkAmbient[]);

		public override event EventHandler<EventArgs> EventTriggered;
		public event EventHandler<EventArgs> AudioClipFinished;

		public AbstractGameEventBehaviour Event
		{
			get
			{
				return _event;
			}
		}

		void Start()
		{
			_event.EventTriggered+= _event_EventTriggered;
		}
		
		void _event_EventTriggered (object sender, EventArgs e)
		{
			EventTriggered.Raise(this, e);
		}
		
		public void	PlayAudio()
		{
			if (_sounds.Length > 0) 
			{
				// The upper bound is exclusive, so three sounds give indices 0 to 2. An empty
				// array posts nothing, and AudioClipFinished is not raised.
				int random = UnityEngine.Random.Range(0,_sounds.Length);
				AkSoundEngine.PostEvent( (uint)_sounds[random].eventID, this.gameObject, (uint)AkCallbackType.AK_EndOfEvent, ClipFinished, this.gameObject);
			}
		}

		void ClipFinished(object in_cookie, AkCallbackType in_type, object in_info) 
		{
			if(in_type == AkCallbackType.AK_EndOfEvent) 
			{
				AudioClipFinished.Raise(this, EventArgs.Empty );
			}
		}

		void OnDestroy()
		{
			if (_event != null)
			{
				_event.EventTriggered -= _event_EventTriggered;
			}
		}
	}
}
