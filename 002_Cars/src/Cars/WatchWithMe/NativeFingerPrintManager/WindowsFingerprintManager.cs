/*
 * Implements INativeFingerprintManager on Windows by forwarding each call to the native
 * "AudioFingerprintDll" library. Make returns a handle, and each other method passes that handle,
 * together with its remaining arguments, straight to the matching export. No state is stored here;
 * the handle's lifetime is up to the caller, who releases it through Free. The exports use the
 * same names and signatures as those bound by the Android and iOS versions.
 */
using System;
using System.Runtime.InteropServices;

namespace Cars.WatchWithMe.NativeFingerPrintManager
{
    public class WindowsFingerprintManager : INativeFingerprintManager
    {
        #region DLL_Exports

        /// <summary>
        /// On Windows the runtime loads AudioFingerprintDll.dll for this import.
        /// </summary>
        [DllImport("AudioFingerprintDll")]
        static extern IntPtr AudioFingerprintManager_Make(IntPtr micConfig);
        [DllImport("AudioFingerprintDll")]
        static extern void AudioFingerprintManager_Start(IntPtr audioFingerprintManager);
        [DllImport("AudioFingerprintDll")]
        static extern void AudioFingerprintManager_Stop(IntPtr audioFingerprintManager);
        [DllImport("AudioFingerprintDll")]
        static extern void AudioFingerprintManager_Free(IntPtr audioFingerprintManager);

        [DllImport("AudioFingerprintDll")]
        static extern void AudioFingerprintManager_AddKnownCodesForTimeOffsetWithBinary(IntPtr pAudioFingerPrintManager, uint timeOffset, byte[] data, uint size);
        [DllImport("AudioFingerprintDll")]
        static extern bool AudioFingerprintManager_HasNewMatch(IntPtr pAudioFingerPrintManger);
        [DllImport("AudioFingerprintDll")]
        static extern void AudioFingerprintManager_GetMatchDetails(IntPtr pAudioFingerPrintManger, out int score, out int timeStart, out int timeEnd, out int recordStart, out int recordEnd, out uint timeOffset, out uint procOffset);
        [DllImport("AudioFingerprintDll")]
        static extern void AudioFingerprintManager_SuccessfulMatch(IntPtr pAudioFingerPrintManager, uint timeOffset, int wasSuccessful);
        #endregion

        public void AddKnownCodesForTimeOffsetWithBinary(IntPtr pAudioFingerPrintManager, uint timeOffset, byte[] data, uint size)
        {
            AudioFingerprintManager_AddKnownCodesForTimeOffsetWithBinary(pAudioFingerPrintManager, timeOffset, data, size);
        }

        /// <summary>
        /// The handle is not cleared here; it must not be used after Free.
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
        /// Each poll is a direct call into the DLL.
        /// </summary>
        public bool HasNewMatch(IntPtr pAudioFingerPrintManger)
        {
            return AudioFingerprintManager_HasNewMatch(pAudioFingerPrintManger);
        }

        /// <summary>
        /// The returned handle is passed back without any check.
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
