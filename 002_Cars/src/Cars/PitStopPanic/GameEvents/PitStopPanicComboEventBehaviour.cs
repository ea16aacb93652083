/*
 * Raises EventTriggered when the icon mover reports a combo of the configured repair type and a
 * lane holds exactly that many active icons of that type. Each lane is checked in turn, so several
 * matching lanes raise the event several times. The handler is added in Start and removed in
 * OnDestroy.
 */
using System;
using UnityEngine;

namespace Cars.PitStopPanic.GameEvents
{
    public class PitStopPanicComboEventBehaviour : Cars.GameEvent.AbstractGameEventBehaviour
    {
        [SerializeField] private CarLaneBehaviour[] _carLanes;
        [SerializeField] private SpawnedIconMoverBehaviour _iconMover;
        [SerializeField] private RepairType _repairType;

        public override event System.EventHandler<EventArgs> EventTriggered;

        private void Start()
        {
            _iconMover.ComboCreated += _iconMover_ComboCreated;
        }

        private void _iconMover_ComboCreated(object sender, ComboCreatedEventArgs e)
        {
            if (e.RepairType != _repairType)
            {
                return;
            }

            for (int i = 0; i < _carLanes.Length; i++) {
                bool comboFound = CarLaneContainsCombo(_carLanes[i], e.RepairType, e.ComboValue);
                if (comboFound)
                {
                    EventTriggered.Raise(this, EventArgs.Empty);
                }
            }
            
        }

        /// <summary>
        /// Counts the lane's active icons of the given type and bails out as soon as the count
        /// exceeds comboValue. For example, comboValue 2 matches two icons but not one or three.
        /// </summary>
        private bool CarLaneContainsCombo(CarLaneBehaviour lane, RepairType type, int comboValue)
        {
            var allActiveIcons = lane.GetAllActiveIcons();
            int typeCount = 0;
            for (int i = 0; i < allActiveIcons.Count; i++)
            {
                if (allActiveIcons[i].RepairType == type)
                {
                    typeCount++;

                    if(typeCount > comboValue)
                    {
                        return false;
                    }
                }
            }
            // Only an exact count reaches true, because larger counts have already returned early.
            if (typeCount < comboValue)
            {
                return false;
            }
            return true;
        }

        private void OnDestroy()
        {
            if(_iconMover != null)
            {
                _iconMover.ComboCreated -= _iconMover_ComboCreated;
            }
        }
    }
}
