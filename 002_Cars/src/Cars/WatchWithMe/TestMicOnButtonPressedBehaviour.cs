/*
 * Starts the shared microphone the first time a monitor reports, and stops it when this object is
 * destroyed.
 */
namespace Cars.WatchWithMe
{
    using UnityEngine;
    using System;
    using Microphone;
    using ModulePresentationV2;

    public class TestMicOnButtonPressedBehaviour : MonoBehaviour
    {

        private MicrophoneConfigurableBehaviour _microphoneBehaviour;

        [SerializeField]
        private AbstractMonitorBehaviour _monitor;

        private void Awake()
        {
            _monitor.Reported += Monitor_Reported;
        }

        void Monitor_Reported(object sender, EventArgs e)
        {

            Debug.Log("Test Mic button pressed!");

            // The cached instance acts as a started flag: later reports find it set and do not
            // start listening again, and OnDestroy only stops a microphone that this component
            // started.
            if(_microphoneBehaviour == null)
            {
                _microphoneBehaviour = MicrophoneConfigurableBehaviour.Instance;
                _microphoneBehaviour.StartListening();
            }
            
        }

        void Update()
        {
        }

        void OnDestroy()
        {
            if (_microphoneBehaviour != null)
            {
                _microphoneBehaviour.StopListening();
            }
            if (_monitor != null)
            {
                _monitor.Reported -= Monitor_Reported;
            }

        }

    }
}
