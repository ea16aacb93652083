/*
 * Raises EventTriggered when a match reaches a configured combo count, subject to a configurable
 * chance. With _comboCount of 1 it listens to single RepairApplied events, which always pass the
 * count check. Otherwise it listens to ComboApplied and compares the reported count. OnDestroy
 * removes both handlers even though only one was added.
 */
using UnityEngine;
using System;

namespace Cars.PitStopPanic.GameEvents
{
    public class PitStopPanicComboAppliedEventBehaviour : Cars.GameEvent.AbstractGameEventBehaviour
    {
        [SerializeField] private RepairIconMatchBehaviour _iconMatcher;
        [SerializeField] private int _comboCount;
        [SerializeField] private float _eventPercentage;

        public override event EventHandler<EventArgs> EventTriggered;

        private void Awake()
        {
            if (_comboCount == 1)
            {
                _iconMatcher.RepairApplied += _iconMatcher_RepairApplied;
            }
            else
            {
                _iconMatcher.ComboApplied += IconMatcher_ComboApplied;
            }
        }

        private void _iconMatcher_RepairApplied(object sender, EventArgs e)
        {
            TriggerEvent(_comboCount);
        }
       
        private void IconMatcher_ComboApplied(object sender, ComboAppliedEventArgs e)
        {
            TriggerEvent(e.ComboCount);
        }

        private void TriggerEvent(int comboCount)
        {
            // A percentage of 1 or more skips the roll. At 0.3, a roll above 0.3 (about 70% of the
            // time) drops the event before the count is checked.
            if (_eventPercentage < 1f)
            {
                float randomValue = UnityEngine.Random.value;
                if (randomValue > _eventPercentage)
                {
                    return;
                }
            }

            if (comboCount == _comboCount)
            {
                EventTriggered.Raise();
            }
        }

        private void OnDestroy()
        {
            if (_iconMatcher != null)
            {
                _iconMatcher.ComboApplied -= IconMatcher_ComboApplied;
                _iconMatcher.RepairApplied -= _iconMatcher_RepairApplied;
            }
        }
    }
}
