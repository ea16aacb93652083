/*
 * Turns one callback type from a sound event into a monitor report. Awake installs callback data
 * that points at HandleWwiseCallback on this instance, and each matching callback calls
 * OnReported.
 */
using UnityEngine;
using ModulePresentationV2;
using System;

namespace Cars.Audio
{
    public class ReportOnWwiseCallbackBehaviour : AbstractMonitorBehaviour
    {
        [SerializeField]
        private AkAmbient _event;

        [SerializeField]
        private AkCallbackType _callbackType;

        // Use this for initialization
        private void Awake()
        {
            AkEventCallbackData callbackData = ScriptableObject.CreateInstance(typeof(AkEventCallbackData)) as AkEventCallbackData;

            callbackData.callbackGameObj.Add(this.gameObject);
            callbackData.callbackFlags.Add((int)_callbackType);
            callbackData.callbackFunc.Add("HandleWwiseCallback");
            // PostEventOnMonitorReported uses these to look up the method by name with reflection
            // and bind the resulting delegate to this instance.
            callbackData.componentType = this.GetType();
            callbackData.componentInstance = this;

            _event.m_callbackData = callbackData;
        }

        void HandleWwiseCallback(object sender, AkCallbackType callbackType, object cookie)
        {
            if(callbackType == _callbackType)
            {
                OnReported(System.EventArgs.Empty);
            }
        }
    }
}
