/*
 * Exposes the two static iPhoneSpeaker calls as instance methods, so scene events or other
 * components can invoke them.
 */
using ScratchBehaviour;
using UnityEngine;

namespace SoundEffects
{
    public class ForceIphoneSpeakerBehaviour : MonoBehaviour
    {
        public void ForceToSpeaker()
        {
            iPhoneSpeaker.ForceToSpeaker();
        }

        public void RestoreSpeakerDefaults()
        {
            iPhoneSpeaker.ReturnSpeakerDefaults();
        }
    }
}
