/*
 * Starts or stops sounds through the sound engine, using a configured ambient source's event.
 */
using UnityEngine;

namespace Cars.UI
{
    public class PlaySoundBehaviour : MonoBehaviour
    {
        [SerializeField]
        private AkAmbient _sound;

        public void PlaySound()
        {
            // The event is posted on the ambient component's own game object, which acts as the
            // emitter.
            AkSoundEngine.PostEvent((uint)_sound.eventID, _sound.gameObject);
        }

        public void StopSound()
        {
            // Stops every playing sound in the engine, not just this one.
            AkSoundEngine.StopAll();
        }
    }
}
