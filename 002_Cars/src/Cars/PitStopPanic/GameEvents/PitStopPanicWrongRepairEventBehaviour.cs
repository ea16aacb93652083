/*
 * Raises EventTriggered on a wrong repair once enough repairs, right or wrong, have counted
 * _repairsRequired down to zero or below. Correct repairs only count down, while wrong repairs
 * count down and then test. Each trigger draws a fresh random gap. Handlers are added in Start and
 * removed in OnDestroy.
 */
using UnityEngine;
using System;

namespace Cars.PitStopPanic.GameEvents
{
    public class PitStopPanicWrongRepairEventBehaviour : Cars.GameEvent.AbstractGameEventBehaviour
    {
        [SerializeField] private RepairIconMatchBehaviour _matchBehaviour;
        [SerializeField] private int _minNumberOfRepairsBetweenTrigger;
        [SerializeField] private int _maxNumberOfRepairsBetweenTrigger;
        /// <summary>
        /// Starts at 0, so the first wrong repair always triggers.
        /// </summary>
        private int _repairsRequired;

        public override event EventHandler<EventArgs> EventTriggered;

        private void Start()
        {
            _matchBehaviour.RepairApplied += _matchBehaviour_RepairApplied;
            _matchBehaviour.WrongRepairApplied += _matchBehaviour_WrongRepairApplied;
        }

        private void _matchBehaviour_RepairApplied(object sender, EventArgs e)
        {
            _repairsRequired--;
        }

        private void _matchBehaviour_WrongRepairApplied(object sender, EventArgs e)
        {   
            _repairsRequired--;

            if(_repairsRequired <= 0)
            {
                if (EventTriggered != null)
                {
                    EventTriggered.Raise(this, EventArgs.Empty);
                }
                // Integer Range excludes the maximum: a min of 3 and a max of 6 give a gap of 3 to
                // 5.
                _repairsRequired = UnityEngine.Random.Range(_minNumberOfRepairsBetweenTrigger, _maxNumberOfRepairsBetweenTrigger);
            }
        }

        private void OnDestroy()
        {
            if(_matchBehaviour != null)
            {
                _matchBehaviour.RepairApplied -= _matchBehaviour_RepairApplied;
                _matchBehaviour.WrongRepairApplied -= _matchBehaviour_WrongRepairApplied;
            }
        }
    }
}
