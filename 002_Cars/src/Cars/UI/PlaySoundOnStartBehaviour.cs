/*
 * Plays the configured sound once in Start, and exposes PlaySound for playing it again.
 */
using UnityEngine;

namespace Cars.UI
{
    public class PlaySoundOnStartBehaviour : MonoBehaviour
    {
        [SerializeField]
        private AkAmbient _sound;

        private void Start()
        {
            PlaySound();
        }

        public void PlaySound()
        {
            // The event ID is cast to uint, which is the type the sound engine's PostEvent takes.
            AkSoundEngine.PostEvent((uint)_sound.eventID, _sound.gameObject);
        }
    }
}
