/*
 * Plays a sound at start only when the drive scene is in free-drive mode.
 */
using Cars.UI.DriveScene;
using UnityEngine;

namespace Cars.UI
{
    public class PlaySoundOnStartIfFreeDriveModeBehaviour : MonoBehaviour
    {
        [SerializeField]
        private AkAmbient _sound;

        [SerializeField]
        private DriveSceneDataContainerBehaviour _driveSceneStateManager;

        private void Start()
        {
            // The mode is read once, at Start. If it changes later, the sound does not play.
            if (_driveSceneStateManager.DriveSceneState == DriveState.FreeDrive)
            {
                PlaySound();
            }
        }

        public void PlaySound()
        {
            AkSoundEngine.PostEvent((uint)_sound.eventID, _sound.gameObject);
        }
    }
}
