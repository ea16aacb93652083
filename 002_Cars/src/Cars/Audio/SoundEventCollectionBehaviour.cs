/*
 * Posts a paired sound event whenever the matching wrapper raises ReceivedEvent. Awake subscribes
 * one shared handler to every pair. The handler finds which pair fired by comparing the sender
 * with each pair's Callback.
 */
using UnityEngine;
using Cars.SMConditions;
using Cars;
using System.Collections.Generic;

namespace Cars.Audio
{
    public class SoundEventCollectionBehaviour : MonoBehaviour
    {
        [SerializeField]
        private List<WwiseEventCallbackPair> _callbackEventSoundPairs;

        void Awake()
        {
            foreach (var pair in _callbackEventSoundPairs)
            {
                pair.Callback.ReceivedEvent += Callback_ReceivedEvent;
            }
        }

        void Callback_ReceivedEvent(object sender, System.EventArgs e)
        {
            // Find returns the first match. A wrapper listed in two pairs runs this handler twice,
            // and both runs post the first pair's sound.
            WwiseEventCallbackPair pair = _callbackEventSoundPairs.Find(obj => obj.Callback == (EventHandlerWrapperBehaviour)sender);
            if(pair != null)
            {
                AkSoundEngine.PostEvent((uint)pair.WwiseEvent.eventID, pair.WwiseEvent.gameObject);
            }
        }

        void OnDestroy()
        {
            foreach (var pair in _callbackEventSoundPairs)
            {
                if (pair.Callback != null)
                {
                    pair.Callback.ReceivedEvent -= Callback_ReceivedEvent;
                }
            }
        }

        [System.Serializable]
        private class WwiseEventCallbackPair
        {
            public AkAmbient WwiseEvent;

            public EventHandlerWrapperBehaviour Callback;
        }
    }
}
