/*
 * Plays a random sound from a collection when that collection's wrapper raises ReceivedEvent, but
 * only while the race manager reports racing and not paused. Collections marked IsUnique share one
 * active slot. While a unique sound plays, further unique requests are dropped, or queued when
 * QueuePlaying is set. Non-unique collections ignore the slot. The end-of-event callback clears
 * the slot and plays the next queued collection.
 */
using UnityEngine;
using System.Collections;
using Cars.SMConditions;
using Cars;
using System.Collections.Generic;
using Cars.Racing;

public class RandomSoundEventCollectionBehaviour : MonoBehaviour {

    [SerializeField]
    private RaceManagerBehaviour _raceManager;
    
    [SerializeField]
    private WwiseCollectionEventCallbackPair[] _callbackEventPairs;

    /// <summary>
    /// This is non-null only between posting a unique sound and its AK_EndOfEvent callback.
    /// </summary>
    private WwiseCollectionEventCallbackPair _activeEvent;
    private Queue<WwiseCollectionEventCallbackPair> _queuedEvents = new Queue<WwiseCollectionEventCallbackPair>();

    public void Start()
    {
        _activeEvent = null;
        RegisterEvents();
    }

    // Unregister when the level unloads
    public void OnDestroy()
    {
        UnregisterEvents();
    }

    void WwiseCallback(object in_cookie, AkCallbackType in_type, object in_info)
    {
        if(in_type == AkCallbackType.AK_EndOfEvent)
        {
            _activeEvent = null;
            if(_queuedEvents.Count > 0)
            {
                // If the race is not running, this dequeued entry is dropped and the slot stays
                // empty. The remaining entries then wait until some later unique sound ends.
                PlayRandomEvent(_queuedEvents.Dequeue());
            }
        }
    }

    void Callback_ReceivedEvent(object sender, System.EventArgs e)
    {
        for (int i = 0; i < _callbackEventPairs.Length; i++)
        {

            // Pairs that are not unique play immediately; unique collections respect the active slot.
            if (_callbackEventPairs[i].Callback == (EventHandlerWrapperBehaviour)sender)
            {
                if (_callbackEventPairs[i].IsUnique && _callbackEventPairs[i].QueuePlaying && _activeEvent != null)
                {
                    _queuedEvents.Enqueue(_callbackEventPairs[i]);
                    return;
                }

                if(_callbackEventPairs[i].IsUnique && _activeEvent != null)
                {
                    return;
                }

                PlayRandomEvent(_callbackEventPairs[i]);
                return;
            }
        }
    }

    private void PlayRandomEvent(WwiseCollectionEventCallbackPair collection)
    {
        if (!_raceManager.IsRacing || _raceManager.IsPaused)
        {
            return;
        }
        Debug.Log("Playing Event for: " + collection.Callback.gameObject.name);
        // The integer overload of Random.Range excludes the maximum, so with 3 events the index is
        // 0, 1 or 2.
        int index = Random.Range(0, collection.WwiseEvents.Length);

        if(collection.IsUnique)
        {
            _activeEvent = collection;
            // Only unique sounds request AK_EndOfEvent, so only they free the slot through
            // WwiseCallback.
            AkSoundEngine.PostEvent((uint)collection.WwiseEvents[index].eventID, collection.WwiseEvents[index].gameObject, (uint)AkCallbackType.AK_EndOfEvent,WwiseCallback,this);
        }
        else
        {
            AkSoundEngine.PostEvent((uint)collection.WwiseEvents[index].eventID, collection.WwiseEvents[index].gameObject);
        }
    }

    private void RegisterEvents()
    {
        for (int i = 0; i < _callbackEventPairs.Length; i++)
        {
            _callbackEventPairs[i].Callback.ReceivedEvent += Callback_ReceivedEvent;
        }
    }

    private void UnregisterEvents()
    {
        for (int i = 0; i < _callbackEventPairs.Length; i++)
        {
            _callbackEventPairs[i].Callback.ReceivedEvent -= Callback_ReceivedEvent;
        }
        _activeEvent = null;
    }

    [System.Serializable]
    private class WwiseCollectionEventCallbackPair
    {
        public AkEvent[] WwiseEvents;
        public EventHandlerWrapperBehaviour Callback;
        public bool IsUnique;
        public bool QueuePlaying;
    }
}
