using UnityEngine;
using ModulePresentationV2;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Cars.Audio
{
    /// <summary>
    /// Posts a sound event when a monitor reports, with the callback described by the event's
    /// callback data if there is one.
    /// </summary>
    public class PostEventOnMonitorReported : MonoBehaviour
    {
        [SerializeField]
        private AbstractMonitorBehaviour _monitor;

        [SerializeField]
        private AkAmbient _soundEvent;

        private void Awake()
        {
            // Subscribing in Awake catches reports raised before Start.
            _monitor.Reported += _monitor_Reported;
        }

        void _monitor_Reported(object sender, EventArgs e)
        {
            // With callback data present, the first entry of callbackFunc names the method to
            // call, looked up by reflection.
            if (_soundEvent.m_callbackData != null)
            {
                AkEventCallbackData callback = _soundEvent.m_callbackData;

                //this allows us to support multiple combined callbackFlags
                uint flags = GetCombinedCallbackFlags(callback.callbackFlags);

                //find actual method to loop from passed in string name
                MethodInfo methodRef = callback.componentType.GetMethod(callback.callbackFunc[0], BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public | BindingFlags.Static);

                //generate a delegate from that method info which takes all the potential args from WWISE.
                AkCallbackManager.EventCallback actualCallbackMethod = GenerateCallaback(callback.componentInstance, methodRef);

                //pass that delegate in as the callback, we can now filter in our own method handleWWiseCallback(object sender, AkCallbackType callbackType, object cookie)
                PostSoundEvent(flags, actualCallbackMethod);
            }
            else
            {
                PostSoundEvent();
            }            
        }

        private void PostSoundEvent()
        {
            AkSoundEngine.PostEvent((uint)_soundEvent.eventID, gameObject);
        }

        private void PostSoundEvent(uint flags, AkCallbackManager.EventCallback callback)
        {
            AkSoundEngine.PostEvent((uint)_soundEvent.eventID, gameObject, flags, callback, _soundEvent.gameObject);
        }

        //Delegate to be used to make the generated method callback.
        private AkCallbackManager.EventCallback GenerateCallaback(object instance, MethodInfo methodInfo)
        {
            // The method must match the EventCallback signature, or this throws.
            return (AkCallbackManager.EventCallback)Delegate.CreateDelegate(typeof(AkCallbackManager.EventCallback), instance, methodInfo);
        }

        //takes all the possible flags (WWISE specific) and provides one uint which combines them together
        //because of how WWISE works, this requires us to manually add each flag, cant just pass in AkCallbackType.ALL bc it gets 
        //interpretted as a uint and hence not listed within the enum.
        private uint GetCombinedCallbackFlags(List<int> callbackTypes)
        {
            // An empty list gives 0, which means no callbacks are requested.
            uint result = 0;
            for (int i = 0; i < callbackTypes.Count; ++i)
            {
                result |= (uint)callbackTypes[i];
            }
            return result;
        }

        void OnDestroy()
        {
            if (_monitor != null)
            {
                _monitor.Reported -= _monitor_Reported;
            }
        }
    }
}
