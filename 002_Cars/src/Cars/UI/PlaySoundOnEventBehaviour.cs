/*
 * Plays a sound each time a wrapped event handler receives an event. The subscription lives from
 * Awake to OnDestroy.
 */
using Cars.SMConditions;
using System;
using UnityEngine;

namespace Cars.UI
{
    public class PlaySoundOnEventBehaviour : MonoBehaviour
    {
        [SerializeField]
        private EventHandlerWrapperBehaviour _eventHandler;

        [SerializeField]
        private AkAmbient _sound;

        private void Awake()
        {
            _eventHandler.ReceivedEvent += _eventHandler_ReceivedEvent;
        }

        private void _eventHandler_ReceivedEvent(object sender, EventArgs e)
        {
            // Unlike the other sound behaviours, the emitter here is this game object rather than
            // the ambient component's object, so the sound is positioned here.
            AkSoundEngine.PostEvent((uint)_sound.eventID, this.gameObject);
        }

        private void OnDestroy()
        {
            if (_eventHandler != null)
            {
                _eventHandler.ReceivedEvent -= _eventHandler_ReceivedEvent;
            }
        }
    }
}
