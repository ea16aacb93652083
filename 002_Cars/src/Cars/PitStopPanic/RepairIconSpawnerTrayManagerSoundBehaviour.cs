/*
 * Posts the configured Wwise sound event, on its AkAmbient's GameObject, each time the tray raises
 * RepairIconCreated. Every spawned icon, None icons included, makes the same sound; it subscribes
 * in Start and unsubscribes on destroy.
 */
using UnityEngine;

namespace Cars.PitStopPanic
{
    public class RepairIconSpawnerTrayManagerSoundBehaviour : MonoBehaviour
    {
        [SerializeField]
        private RepairIconSpawnerTrayManagerBehaviour _iconSpawner;

        [SerializeField]
        private AkAmbient _iconCreatedSound;

        

        private void Start()
        {
            _iconSpawner.RepairIconCreated += IconSpawner_RepairIconCreated;
        }

        private void IconSpawner_RepairIconCreated(object sender, SpawnerTappableIconEventArgs e)
        {
            AkSoundEngine.PostEvent((uint)_iconCreatedSound.eventID, _iconCreatedSound.gameObject);
        }

        private void OnDestroy()
        {
            if (_iconSpawner != null)
            {
                _iconSpawner.RepairIconCreated -= IconSpawner_RepairIconCreated;
            }
        }
    }
}
