/*
 * Provides static speaker-routing entry points that callers use without needing an instance.
 */
using UnityEngine;

public class iPhoneSpeaker : MonoBehaviour {
    public static void ForceToSpeaker() {}
    public static void ReturnSpeakerDefaults() {}
}
