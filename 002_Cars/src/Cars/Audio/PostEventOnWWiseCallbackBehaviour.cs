/*
 * Chains two sound events. Awake attaches callback data naming this object's Callback method to
 * the listened event. When that callback arrives with the configured type, the second event is
 * posted on its own game object.
 */
using UnityEngine;

namespace Cars.Audio
{
    public class PostEventOnWWiseCallbackBehaviour : MonoBehaviour
    {
        [SerializeField]
        private AkEvent _eventToListenTo;
        [SerializeField]
        private AkCallbackType _callbackType;

        [SerializeField]
        private AkEvent _eventToPost;

        // Use this for initialization
        void Awake()
        {
            AkEventCallbackData callbackData = new AkEventCallbackData();
            callbackData.callbackFlags.Add((int)_callbackType);
            callbackData.callbackFunc.Add("Callback");
            callbackData.callbackGameObj.Add(this.gameObject);

            // This replaces any callback data the listened event already had.
            _eventToListenTo.m_callbackData = callbackData;
        }

        void Callback(object in_cookie, AkCallbackType in_type, object in_info)
        {
            Debug.Log("Got Callback: " + in_type);

            if (in_type == _callbackType)
            {
                AkSoundEngine.PostEvent((uint)_eventToPost.eventID, _eventToPost.gameObject);
            }
        }
    }
}
