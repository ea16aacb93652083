/*
 * Chooses which of a lane's repair icons light up for a new car and gives each one its inactive
 * sprite from the icon provider. Every icon is turned off first. When unique repair types are
 * given, one random inactive icon of each type is set up. Otherwise random icons are dropped from
 * a copy of the lane's list until numberOfRepairs remain, and each remaining icon keeps its own
 * repair type.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace Cars.PitStopPanic
{
    public class CarLaneRepairIconPopulatorBehaviour : MonoBehaviour
    {
        [SerializeField] private CarLaneBehaviour _carLane;

        public void Initialize(RepairIconDataProviderBehaviour iconProvider, int numberOfRepairs, List<RepairType> uniqueRepairTypes)
        {
            if (_carLane != null)
            {
                ResetRepairIcons(_carLane);

                RepairIconData repairData = null;
                // With no count and no unique types, the count falls back to a random 5, 6 or 7,
                // the same range the lane uses.
                if (numberOfRepairs == 0 && uniqueRepairTypes.Count == 0)
                {
                    numberOfRepairs = UnityEngine.Random.Range(5,8);
                }

                if (uniqueRepairTypes.Count != 0)
                {
                    foreach (RepairType type in uniqueRepairTypes)
                    {
                        List<CarRepairIconBehaviour> inactiveIcons = _carLane.GetInactiveIconsOfType(type);
                        
                        var ramdomIndex = UnityEngine.Random.Range(0, inactiveIcons.Count);
                        repairData = iconProvider.GetSpecificRepairIcon(type);
                        inactiveIcons[ramdomIndex].InitializeIcon(repairData.InactiveSprite);
                    }
                }
                else
                {
                    // Example: with 8 icons and 5 repairs, 3 random icons are removed from the
                    // copy; the lane's own list is not changed.
                    List<CarRepairIconBehaviour> icons = new List<CarRepairIconBehaviour>(_carLane.RepairIcons);
                    while (icons.Count > numberOfRepairs)
                    {
                        icons.RemoveAt(UnityEngine.Random.Range(0, icons.Count));
                    }

                    foreach (CarRepairIconBehaviour icon in icons)
                    {
                        repairData = iconProvider.GetSpecificRepairIcon(icon.RepairType);
                        icon.InitializeIcon(repairData.InactiveSprite);
                    }
                }
            }
        }

        private void ResetRepairIcons(CarLaneBehaviour lane)
        {
            foreach (CarRepairIconBehaviour icon in lane.RepairIcons)
            {
                icon.TurnOff();
            }
        }
    }
}
