/*
 * Connects tray icons to car lanes. It subscribes to each icon the tray creates, turns on touch
 * for every lane while an icon is pressed and turns it off on release. When a lane is selected
 * while a tray icon is selected, it looks for active car icons of the same repair type on that
 * lane. It removes up to the icon's Multiplier of them, raises combo and repair events and
 * animates success. With no match it animates failure, raises WrongRepairApplied and has the tray
 * queue a null block.
 */
using UnityEngine;
using ModulePresentationV2;
using System.Collections.Generic;
using System.Linq;
using System;

namespace Cars.PitStopPanic
{
	public class RepairIconMatchBehaviour : MonoBehaviour 
	{
        public event EventHandler<ComboAppliedEventArgs> ComboApplied;
        
		[SerializeField]
		private RepairIconSpawnerTrayManagerBehaviour _repairIconSpawnerTray = null;

        [SerializeField]
        private CarLanesManagerBehaviour _laneManager = null;

        private List<CarLaneBehaviour> _carLanes;

		public event EventHandler<EventArgs> WrongRepairApplied;
		public event EventHandler<EventArgs> RepairApplied;
		public event EventHandler<EventArgs> RepairIconRemoved;

        /// <summary>
        /// Set after a successful repair and cleared on each icon click, so one pressed icon
        /// repairs at most one lane.
        /// </summary>
        private bool _lanesRepaired = false;

        private void Awake()
        {
            _repairIconSpawnerTray.RepairIconCreated += _repairIconSpawnerTray_RepairIconCreated;
            _repairIconSpawnerTray.RepairIconDestroyed += _repairIconSpawnerTray_RepairIconDestroyed;

            _laneManager.LaneSelected += LaneManager_LaneSelected;
            _carLanes = _laneManager.CarLanes;
        }

		private void _repairIconSpawnerTray_RepairIconCreated (object sender, SpawnerTappableIconEventArgs e)
		{
            e.RepairIcon.RepairIconClicked += RepairIcon_RepairIconClicked;
            e.RepairIcon.RepairIconReleased += RepairIcon_RepairIconReleased;
        }

        private void _repairIconSpawnerTray_RepairIconDestroyed (object sender, SpawnerTappableIconEventArgs e)
		{
            e.RepairIcon.RepairIconClicked -= RepairIcon_RepairIconClicked;
            e.RepairIcon.RepairIconReleased -= RepairIcon_RepairIconReleased;
        }

		private void RepairIcon_RepairIconClicked (object sender, EventArgs e)
		{
            for (int i = 0; i < _laneManager.CarLanes.Count; i++)
            {
                _lanesRepaired = false;
                _laneManager.CarLanes[i].EnableTouch();
            }

        }

        private void RepairIcon_RepairIconReleased (object sender, EventArgs e)
		{
            for (int i = 0; i < _laneManager.CarLanes.Count; i++)
            {
                _laneManager.CarLanes[i].DisableTouch();
            }
        }

        private void LaneManager_LaneSelected (object sender, EventArgs e)
        {
			if (TappableRepairIconBehaviour.SelectedIcon != null)
            {
                if (_lanesRepaired)
                    return;

                CarLaneBehaviour lane = sender as CarLaneBehaviour;

                List<CarRepairIconBehaviour> carIcons = lane.RepairIcons;

				List<CarRepairIconBehaviour> iconsToRemove = GetCarRepairIcons (TappableRepairIconBehaviour.SelectedIcon.RepairType, carIcons);

				if (RemoveRepairedIcons (iconsToRemove))
				{
					// Reached only after at least one removal, and every entry matches the
					// selected type, so index 0 gives the type to animate.
					lane.AnimateSuccess (iconsToRemove[0].RepairType);

					if (RepairApplied != null)
					{
						RepairApplied.Raise( this, EventArgs.Empty);
					}

					_lanesRepaired = true;
				} else
				{
					lane.AnimateFail ();

					if (WrongRepairApplied != null)
					{
						WrongRepairApplied.Raise( this, EventArgs.Empty);
					}

                    // A wrong lane queues one None icon as an upcoming tray spawn.
                    _repairIconSpawnerTray.AddNullBlock();
                }
            }
        }

        private void DisableTouchForCarLanes()
        {
            for (int i = 0; i < _carLanes.Count; i++)
            {
                _carLanes [i].DisableTouch ();
            }
        }
            

		private bool RemoveRepairedIcons(List<CarRepairIconBehaviour> carRepairIcons)
		{
			int comboCount = TappableRepairIconBehaviour.SelectedIcon.Multiplier;
			int repairIconMaxNonNull = 0;
			if (carRepairIcons.Count > 0)
			{
				// Walks from the end and removes active icons until Multiplier of them are gone;
				// with Multiplier 2 and matches at indices 0, 1 and 2, it removes 2 and 1 and
				// leaves 0.
				for (int i = carRepairIcons.Count - 1; i >= 0; i--)
				{
					if (repairIconMaxNonNull >= TappableRepairIconBehaviour.SelectedIcon.Multiplier)
					{
						break;
					}

					if (carRepairIcons[i].IsActive)
					{
						carRepairIcons [i].RemoveRepairIcon ();

						repairIconMaxNonNull++;
					}
				}

				// ComboCount is the Multiplier, not the number actually removed, and the event
				// fires whenever the match list is non-empty.
				if (comboCount > 0)
				{
                    ComboApplied.Raise(this, new ComboAppliedEventArgs
                    {
                        ComboCount = comboCount,
                        RepairType = TappableRepairIconBehaviour.SelectedIcon.RepairType
                    });
				}

				// Any non-empty match list consumes the selected tray icon and stops all lanes
				// accepting touch.
				TappableRepairIconBehaviour.SelectedIcon.Apply ();

                DisableTouchForCarLanes();
			}

			// True only when at least one car icon was removed; an empty match list raises nothing
			// and returns false.
			if (repairIconMaxNonNull > 0)
			{
				RepairIconRemoved.Raise( this, EventArgs.Empty);

				return true;
			}

			return false;
		}

		public List<CarRepairIconBehaviour> GetCarRepairIcons(RepairType repairType, List<CarRepairIconBehaviour> repairIcons)
		{
			// Only active icons of the exact type match, so inactive slots are ignored.
			List<CarRepairIconBehaviour> icons = repairIcons.Where (carRepair => carRepair.RepairType == repairType
				&& carRepair.IsActive).ToList();

			return icons;
		}

		private void OnDestroy()
		{
			if (_repairIconSpawnerTray != null)
			{
				_repairIconSpawnerTray.RepairIconCreated -= _repairIconSpawnerTray_RepairIconCreated;
				_repairIconSpawnerTray.RepairIconDestroyed -= _repairIconSpawnerTray_RepairIconDestroyed;
			}
		}
	}

    /// <summary>
    /// Carries the selected icon's repair type and Multiplier to ComboApplied listeners such as the
    /// combo sound player.
    /// </summary>
    public class ComboAppliedEventArgs : EventArgs
    {
        public RepairType RepairType { get; set; }

        public int ComboCount { get; set; }
    }
}
