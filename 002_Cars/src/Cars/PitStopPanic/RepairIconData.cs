/*
 * Holds a repair type together with the two sprites for its icon, one for the active state and one
 * for the inactive state.
 */
using UnityEngine;

namespace Cars.PitStopPanic
{
	public class RepairIconData
	{
		public RepairIconData(RepairType repairType, Sprite activeSprite, Sprite inactiveSprite)
		{
			RepairType = repairType;
			ActiveSprite = activeSprite;
			InactiveSprite = inactiveSprite;
		}
		public RepairType RepairType { get; set; }
		public Sprite ActiveSprite { get; set; }
		public Sprite InactiveSprite { get; set; }
	}
}
