/*
 * Raises EventTriggered when some lane is left with a single active icon of the configured repair
 * type that the spawner tray also offers, but only after a random number of icon removals has
 * passed. Each RepairIconRemoved either counts the requirement down or, once it reaches zero,
 * scans the lanes. A hit raises the event and draws a new requirement. A miss leaves the
 * requirement at zero, so the next removal scans again.
 */
using UnityEngine;
using System;

namespace Cars.PitStopPanic.GameEvents
{
    public class PitStopPanicRepairAvailableEventBehaviour : Cars.GameEvent.AbstractGameEventBehaviour
    {
        [SerializeField] private CarLaneBehaviour[] _carLanes;
        [SerializeField] private RepairIconSpawnerTrayManagerBehaviour _iconSpawner;
        [SerializeField] private RepairIconMatchBehaviour _matchBehaviour;
        [SerializeField] private int _minNumberOfRepairRequirements = 10;
        [SerializeField] private int _maxNumberOfRepairRequirements = 18;
        private int _laneCountRequirement;
        [SerializeField] private RepairType _repairType;

        public override event EventHandler<EventArgs> EventTriggered;

        private void Start()
        {
            _matchBehaviour.RepairIconRemoved += _matchBehaviour_RepairIconRemoved;
            ResetRepairRequirementCount();
        }

        private void _matchBehaviour_RepairIconRemoved(object sender, EventArgs e)
        {
            if(_laneCountRequirement > 0)
            {
                _laneCountRequirement--;
                return;
            }

            for (int i = 0; i < _carLanes.Length; i++)
            {
                var icons = _carLanes[i].GetAllActiveIcons();
                if (icons.Count == 1 && icons[0].RepairType == _repairType && IconSpawnerContainsRepairType(icons[0].RepairType))
                {
                    if (EventTriggered != null)
                    {
                        EventTriggered.Raise(this, EventArgs.Empty);
                    }
                    ResetRepairRequirementCount();
                    return;
                }
            }
        }

        private void ResetRepairRequirementCount()
        {
            // Unity's integer Range excludes the maximum, so the defaults 10 and 18 give between
            // 10 and 17 removals.
            _laneCountRequirement = UnityEngine.Random.Range(_minNumberOfRepairRequirements, _maxNumberOfRepairRequirements);
        }

        private bool IconSpawnerContainsRepairType(RepairType type)
        {
            // The loop stops two entries short of the end, so the last two spawned icons are not
            // checked; with five icons, only indexes 0 to 2 are examined.
            for (int i = 0; i < _iconSpawner.SpawnedRepairIcons.Count - 2; i++)
            {
                if (_iconSpawner.SpawnedRepairIcons[i].RepairType == type)
                {
                    return true;
                }
            }
            return false;
        }

        private void OnDestroy()
        {
            if(_matchBehaviour != null)
            {
                _matchBehaviour.RepairIconRemoved -= _matchBehaviour_RepairIconRemoved;
            }
        }

    }
}
