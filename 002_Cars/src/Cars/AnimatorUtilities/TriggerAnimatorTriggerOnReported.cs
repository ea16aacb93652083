/*
 * Sets a named animator trigger each time the assigned monitor raises Reported. It subscribes in
 * Start and unsubscribes in OnDestroy.
 */
using UnityEngine;
using ModulePresentationV2;
using System;

namespace Cars.AnimatorUtilities
{
    public class TriggerAnimatorTriggerOnReported : MonoBehaviour
    {
        [SerializeField]
        private AbstractMonitorBehaviour _monitor;
        [SerializeField]
        private Animator _animator;
        [SerializeField]
        private string _triggerName;

        // Use this for initialization
        void Start()
        {
            _monitor.Reported += _monitor_Reported;
        }

        void _monitor_Reported(object sender, EventArgs e)
        {
            // A trigger stays set until a transition consumes it, so several reports before that
            // have the effect of one.
            _animator.SetTrigger(_triggerName);
        }

        void OnDestroy()
        {
            if(_monitor != null)
            {
                _monitor.Reported -= _monitor_Reported;
            }
        }
    }
}
