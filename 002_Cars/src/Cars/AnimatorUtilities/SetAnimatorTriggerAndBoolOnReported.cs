/*
 * On each Reported event from any of the listed monitors, fires the trigger and then sets the bool
 * to _value on the same Animator. Monitors are subscribed in Start and unsubscribed in OnDestroy.
 */
using System;
using UnityEngine;
using Attributes;
using ModulePresentationV2;
using Cars.Animation;

namespace Cars.AnimatorUtilities
{
    public class SetAnimatorTriggerAndBoolOnReported : MonoBehaviour
    {   
        [SerializeField]
        private AbstractMonitorBehaviour[] _monitors;

        [SerializeField]
        private Animator _animator;

        [SerializeField]
        private string _triggerName;

        [SerializeField]
        private string _boolName;

        [SerializeField]
        private bool _value;
        
        void Start()
        {
            for (int i = 0; i < _monitors.Length; i++) {
                _monitors[i].Reported += _monitor_Reported;
            }
        }

        void _monitor_Reported (object sender, System.EventArgs e)
        {
            _animator.SetTrigger(_triggerName);
            _animator.SetBool(_boolName, _value);
        }

        void OnDestroy ()
        {
            for (int i = 0; i < _monitors.Length; i++) {
                // Unity's equality treats destroyed objects as null, so monitors destroyed first
                // are skipped.
                if (_monitors[i] != null) {
                    _monitors[i].Reported -= _monitor_Reported;
                }
            }
        }
    }
}
