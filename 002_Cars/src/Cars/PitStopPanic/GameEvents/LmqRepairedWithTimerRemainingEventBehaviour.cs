/*
 * Raises EventTriggered when a watched lane reports that its repairs succeeded with at least
 * _timerRemainingThreshold of timer left. It subscribes in Awake and unsubscribes in OnDestroy,
 * guarded in case the lane is already gone.
 */
using System;
using UnityEngine;

namespace Cars.PitStopPanic.GameEvents
{
    public class LMQRepairedWithTimerRemainingEventBehaviour : Cars.GameEvent.AbstractGameEventBehaviour
    {
        [SerializeField] private CarLaneBehaviour _carLane;
        [SerializeField] private float _timerRemainingThreshold;

        public override event EventHandler<EventArgs> EventTriggered;

        private void Awake()
        {
            _carLane.RepairsSucceeded += CarLaneOnRepairsSucceeded;
        }

        private void CarLaneOnRepairsSucceeded(object sender, RepairsSucceededEventArgs e)
        {
            // The comparison is inclusive: a threshold of 0.5 triggers on exactly 0.5 remaining.
            if (_timerRemainingThreshold <= e.TimerRemaining)
            {
                EventTriggered.Raise();
            }
        }

        private void OnDestroy()
        {
            if (_carLane != null)
            {
                _carLane.RepairsSucceeded -= CarLaneOnRepairsSucceeded;
            }
        }
    }
}
