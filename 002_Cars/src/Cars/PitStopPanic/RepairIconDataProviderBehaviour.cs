/*
 * Builds RepairIconData for the tray by looking up the active and inactive sprites in two
 * inspector lists, indexed by a repair type's integer value. Priority types are collected from car
 * icons and shuffled. GetNextTrayRepairIcon hands them out one per call, in that shuffled order.
 * Once they run out, it draws types at random from the list the caller passes. Awake must run
 * before any call, because it creates the priority list.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Cars.PitStopPanic
{
	public class RepairIconDataProviderBehaviour : MonoBehaviour 
	{
		[SerializeField]
		private List <Sprite> _inactiveSpriteRepairTypes = null;

        [SerializeField]
        private List <Sprite> _activeSpriteRepairTypes = null;

        private List<RepairType> _priorityRepairTypes;

        private void Awake()
        {
			_priorityRepairTypes = new List<RepairType> ();
        }

		public RepairIconData GetNextTrayRepairIcon(List<RepairType> uniqueTypes)
        {
			RepairIconData repairIcon = null;

            if (_priorityRepairTypes.Count > 0)
            {
                RepairType repairType = _priorityRepairTypes [0];

                _priorityRepairTypes.RemoveAt (0);

                // Both sprite lists must be ordered to match RepairType's numeric values; a type
                // whose value is past the end of a list throws.
                Sprite activeSprite = _activeSpriteRepairTypes [(int)repairType];
                Sprite inActiveSprite = _inactiveSpriteRepairTypes [(int)repairType];

                repairIcon = new RepairIconData (repairType, activeSprite, inActiveSprite);
            } else
            {
                repairIcon = GetRandomRepairIcon (uniqueTypes);
            }

			return repairIcon;
        }

		public RepairIconData GetRandomRepairIcon(List<RepairType> uniqueTypes)
		{
			// Unity's integer Random.Range excludes its upper bound, so each entry is equally
			// likely; an empty list makes the indexing throw.
			int randomIndex = Random.Range (0, uniqueTypes.Count);
			RepairType repairType = uniqueTypes [randomIndex];

			Sprite activeSprite = _activeSpriteRepairTypes [(int)repairType];
			Sprite inActiveSprite = _inactiveSpriteRepairTypes [(int)repairType];

			RepairIconData newRepairIcon = new RepairIconData(repairType, activeSprite, inActiveSprite);

			return newRepairIcon;
		}

		public RepairIconData GetSpecificRepairIcon(RepairType repairType)
		{
			Sprite activeSprite = _activeSpriteRepairTypes [(int)repairType];
			Sprite inActiveSprite = _inactiveSpriteRepairTypes [(int)repairType];

			RepairIconData newRepairIcon = new RepairIconData(repairType, activeSprite, inActiveSprite);

			return newRepairIcon;
		}

		public void AddPriorityRepairsToList(List<CarRepairIconBehaviour> repairIcons)
		{
			foreach (CarRepairIconBehaviour item in repairIcons)
			{
				// None entries are skipped, so blank slots on a car never become priority icons.
				if (item.RepairType != RepairType.None)
				{
					_priorityRepairTypes.Add (item.RepairType);
				}
			}

			ShufflePriorityRepairList ();
		}
			
        private void ShufflePriorityRepairList()
        {
			System.Random random = new System.Random();

			int count = _priorityRepairTypes.Count;

			// Shuffles from the back: with 3 entries, index 2 swaps with a random index from 0 to
			// 2, then index 1 swaps with 0 or 1, and the loop stops.
			while (count > 1) {  
				count--;  
				int rnd = random.Next(count + 1);  
				RepairType value = _priorityRepairTypes[rnd];  
				_priorityRepairTypes[rnd] = _priorityRepairTypes[count];  
				_priorityRepairTypes[count] = value;  
			}
        }
	}
}
