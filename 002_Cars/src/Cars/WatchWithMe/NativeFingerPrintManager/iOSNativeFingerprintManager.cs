/*
 * Implements INativeFingerprintManager on iOS, where the fingerprint code is linked into the app
 * itself rather than loaded as a separate library. Every method passes its handle and arguments
 * unchanged to the export of the same name, and Make supplies the handle the others use. No state
 * is kept, so the caller manages the handle until it calls Free. The signatures match the Android
 * and Windows bindings.
 */
using System;
using System.Runtime.InteropServices;

namespace Cars.WatchWithMe.NativeFingerPrintManager
{
    public class iOSNativeFingerprintManager : INativeFingerprintManager
    {
        #region DLL_Exports
        
        /// <summary>
        /// "__Internal" makes the runtime look the symbol up in the app's own statically linked
        /// binary, which is how Unity calls native plugins on iOS.
        /// </summary>
        [DllImport("__Internal")]
        static extern IntPtr AudioFingerprintManager_Make(IntPtr micConfig);
        [DllImport("__Internal")]
        static extern void AudioFingerprintManager_Start(IntPtr audioFingerprintManager);
        [DllImport("__Internal")]
        static extern void AudioFingerprintManager_Stop(IntPtr audioFingerprintManager);
        [DllImport("__Internal")]
        static extern void AudioFingerprintManager_Free(IntPtr audioFingerprintManager);

        [DllImport("__Internal")]
        static extern void AudioFingerprintManager_AddKnownCodesForTimeOffsetWithBinary(IntPtr pAudioFingerPrintManager, uint timeOffset, byte[] data, uint size);
        [DllImport("__Internal")]
        static extern bool AudioFingerprintManager_HasNewMatch(IntPtr pAudioFingerPrintManger);
        [DllImport("__Internal")]
        static extern void AudioFingerprintManager_GetMatchDetails(IntPtr pAudioFingerPrintManger, out int score, out int timeStart, out int timeEnd, out int recordStart, out int recordEnd, out uint timeOffset, out uint procOffset);
        [DllImport("__Internal")]
        static extern void AudioFingerprintManager_SuccessfulMatch(IntPtr pAudioFingerPrintManager, uint timeOffset, int wasSuccessful);
        #endregion

        public void AddKnownCodesForTimeOffsetWithBinary(IntPtr pAudioFingerPrintManager, uint timeOffset, byte[] data, uint size)
        {
            AudioFingerprintManager_AddKnownCodesForTimeOffsetWithBinary(pAudioFingerPrintManager, timeOffset, data, size);
        }

        /// <summary>
        /// The handle is handed to native code as is and not cleared here.
        /// </summary>
        public void Free(IntPtr audioFingerprintManager)
        {
            AudioFingerprintManager_Free(audioFingerprintManager);
        }

        public void GetMatchDetails(IntPtr pAudioFingerPrintManger, out int score, out int timeStart, out int timeEnd, out int recordStart, out int recordEnd, out uint timeOffset, out uint procOffset)
        {
            AudioFingerprintManager_GetMatchDetails(pAudioFingerPrintManger, out score, out timeStart, out timeEnd, out recordStart, out recordEnd, out timeOffset, out procOffset);
        }

        public bool HasNewMatch(IntPtr pAudioFingerPrintManger)
        {
            return AudioFingerprintManager_HasNewMatch(pAudioFingerPrintManger);
        }

        /// <summary>
        /// The handle from the linked code is returned without a check.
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
