/*
 * Implements INativeFingerprintManager on Android by passing each call unchanged to the native
 * "audio_fingerprint" library through P/Invoke. Make returns a native handle, and every other
 * method takes that handle and forwards it together with its other arguments. The class keeps no
 * state of its own, so the caller holds the handle and decides when to hand it to Free. The native
 * entry points have the same names and signatures as those in the Windows and iOS versions; only
 * the library each one binds to differs.
 */
using System;
using System.Runtime.InteropServices;

namespace Cars.WatchWithMe.NativeFingerPrintManager
{
    public class AndroidFingerprintManager : INativeFingerprintManager
    {
        #region DLL_Exports
        
        /// <summary>
        /// The runtime resolves this name to the plugin's shared library, which on Android is
        /// libaudio_fingerprint.so.
        /// </summary>
        [DllImport("audio_fingerprint")]
        static extern IntPtr AudioFingerprintManager_Make(IntPtr micConfig);
        [DllImport("audio_fingerprint")]
        static extern void AudioFingerprintManager_Start(IntPtr audioFingerprintManager);
        [DllImport("audio_fingerprint")]
        static extern void AudioFingerprintManager_Stop(IntPtr audioFingerprintManager);
        [DllImport("audio_fingerprint")]
        static extern void AudioFingerprintManager_Free(IntPtr audioFingerprintManager);

        [DllImport("audio_fingerprint")]
        static extern void AudioFingerprintManager_AddKnownCodesForTimeOffsetWithBinary(IntPtr pAudioFingerPrintManager, uint timeOffset, byte[] data, uint size);
        [DllImport("audio_fingerprint")]
        static extern bool AudioFingerprintManager_HasNewMatch(IntPtr pAudioFingerPrintManger);
        [DllImport("audio_fingerprint")]
        static extern void AudioFingerprintManager_GetMatchDetails(IntPtr pAudioFingerPrintManger, out int score, out int timeStart, out int timeEnd, out int recordStart, out int recordEnd, out uint timeOffset, out uint procOffset);
        [DllImport("audio_fingerprint")]
        static extern void AudioFingerprintManager_SuccessfulMatch(IntPtr pAudioFingerPrintManager, uint timeOffset, int wasSuccessful);
        #endregion

        public void AddKnownCodesForTimeOffsetWithBinary(IntPtr pAudioFingerPrintManager, uint timeOffset, byte[] data, uint size)
        {
            AudioFingerprintManager_AddKnownCodesForTimeOffsetWithBinary(pAudioFingerPrintManager, timeOffset, data, size);
        }

        /// <summary>
        /// The handle is passed through without being cleared or tracked here, so the caller must
        /// stop using it after this call.
        /// </summary>
        public void Free(IntPtr audioFingerprintManager)
        {
            AudioFingerprintManager_Free(audioFingerprintManager);
        }

        public void GetMatchDetails(IntPtr pAudioFingerPrintManger, out int score, out int timeStart, out int timeEnd, out int recordStart, out int recordEnd, out uint timeOffset, out uint procOffset)
        {
            AudioFingerprintManager_GetMatchDetails(pAudioFingerPrintManger, out score, out timeStart, out timeEnd, out recordStart, out recordEnd, out timeOffset, out procOffset);
        }

        /// <summary>
        /// Forwards the poll directly to native code, so each call is a P/Invoke transition.
        /// </summary>
        public bool HasNewMatch(IntPtr pAudioFingerPrintManger)
        {
            return AudioFingerprintManager_HasNewMatch(pAudioFingerPrintManger);
        }

        /// <summary>
        /// Returns whatever handle the native side creates; this class does not check it.
        /// </summary>
        public IntPtr Make(IntPtr micConfig)
        {
            return AudioFingerprintManager_Make(micConfig);
        }

        public void Start(IntPtr audioFingerprintManager)
        {
            AudioFingerprintManager_Start(audioFingerprintManager);
        }

        public void Stop(IntPtr audioFingerprintManager)
        {
            AudioFingerprintManager_Stop(audioFingerprintManager);
        }

        public void SuccessfulMatch(IntPtr pAudioFingerPrintManager, uint timeOffset, int wasSuccessful)
        {
            AudioFingerprintManager_SuccessfulMatch(pAudioFingerPrintManager, timeOffset, wasSuccessful);
        }
    }
}
