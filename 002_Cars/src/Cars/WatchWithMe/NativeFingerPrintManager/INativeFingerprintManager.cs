using System;

namespace Cars.WatchWithMe.NativeFingerPrintManager
{
    /// <summary>
    /// Provides an interface to the platform native fingerprint manager.
    /// By creating a proxy of this interface, the fingerprint manager can be easily
    /// switched between editor, windows, android, etc.
    /// </summary>
    public interface INativeFingerprintManager
    {
        /// <summary>
        /// size is the number of bytes of data handed to the native side.
        /// </summary>
        void AddKnownCodesForTimeOffsetWithBinary(IntPtr pAudioFingerPrintManager, uint timeOffset, byte[] data, uint size);
        void Free(IntPtr audioFingerprintManager);
        void GetMatchDetails(IntPtr pAudioFingerPrintManger, out int score, out int timeStart, out int timeEnd, out int recordStart, out int recordEnd, out uint timeOffset, out uint procOffset);
        bool HasNewMatch(IntPtr pAudioFingerPrintManger);
        /// <summary>
        /// The returned handle is the first argument of every other member, on every platform.
        /// </summary>
        IntPtr Make(IntPtr micConfig);
        void Start(IntPtr audioFingerprintManager);
        void Stop(IntPtr audioFingerprintManager);
        void SuccessfulMatch(IntPtr pAudioFingerPrintManager, uint timeOffset, int wasSuccessful);
    }
}
