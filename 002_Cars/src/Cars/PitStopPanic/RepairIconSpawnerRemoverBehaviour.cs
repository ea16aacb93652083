/*
 * Each time the tray spawns an icon, checks the oldest tracked icon and destroys it through the
 * tray once its local x has passed 0. At most one icon is removed per spawn.
 */
using UnityEngine;
using ModulePresentationV2;

namespace Cars.PitStopPanic
{
	public class RepairIconSpawnerRemoverBehaviour : MonoBehaviour 
	{
		[SerializeField]
		private RepairIconSpawnerTrayManagerBehaviour _spawner = null;

		private RectTransform _spawnContainer;

		private void Awake()
		{
			_spawnContainer = _spawner.GetComponent<RectTransform> ();

			_spawner.RepairIconCreated += Spawner_RepairIconCreated;
		}

		private void Spawner_RepairIconCreated (object sender, SpawnerTappableIconEventArgs e)
		{
			// SpawnIcon adds the new icon to the list before raising the event, so index 0 always
			// exists.
			TappableRepairIconBehaviour previousSpawnedRepairIcon = _spawner.SpawnedRepairIcons [0];

			// Remove icons that have gone past the tray.
			if (previousSpawnedRepairIcon.transform.localPosition.x > 0)
			{
				_spawner.DestroyIcon (previousSpawnedRepairIcon);
			}
		}

		private void OnDestroy()
		{
			if (_spawner != null)
			{
				_spawner.RepairIconCreated -= Spawner_RepairIconCreated;
			}
		}
	}
}
