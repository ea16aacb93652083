/*
 * Raises this monitor's report once the total time spent boosting, summed over separate boost
 * sessions, reaches the serialized duration. Awake subscribes to the boost component's start and
 * stop events; each start stamps the time, each stop adds the elapsed span to the running total,
 * and both re-check the threshold.
 */
using UnityEngine;
using Cars.Driving;
using System;

namespace Cars.TutorialSystem
{
    public class DetectBoostingForDurationBehaviour : ModulePresentationV2.AbstractMonitorBehaviour
    {
        [SerializeField]
        private BoostSpeedScaleOnHoldBehaviour _boostOnHold;
        [SerializeField]
        private float _duration;
        private bool _boosting;
        private float _accumulatedTime;
        private float _startTime;
        void Awake()
        {
            _boostOnHold.StartedBoosting += BoostOnHold_StartedBoosting;
            _boostOnHold.StoppedBoosting += BoostOnHold_StoppedBoosting;
        }

        void OnDestroy()
        {
            if (_boostOnHold != null)
            {
                _boostOnHold.StartedBoosting -= BoostOnHold_StartedBoosting;
                _boostOnHold.StoppedBoosting -= BoostOnHold_StoppedBoosting;
            }
        }

        void BoostOnHold_StartedBoosting(object sender, EventArgs e)
        {
            _startTime = Time.time;
            EvaluateCondition();
        }

        void BoostOnHold_StoppedBoosting(object sender, EventArgs e)
        {
            // Time only accumulates when a boost ends, e.g. start at 3.0 s and stop at 5.5 s adds
            // 2.5 s.
            _accumulatedTime += Time.time - _startTime;
            EvaluateCondition();
        }

        void EvaluateCondition()
        {
            // The total is never reset, so once reached every later start or stop reports again.
            if (_accumulatedTime >= _duration)
            {
                OnReported(EventArgs.Empty);
            }
        }
    }
}
