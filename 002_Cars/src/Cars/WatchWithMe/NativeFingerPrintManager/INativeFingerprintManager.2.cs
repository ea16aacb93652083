/*
 * Wraps a native fingerprint manager held as an IntPtr. Make builds one from a microphone config
 * pointer, Start and Stop run it, and Free releases it. Known codes are added as byte data per
 * time offset. HasNewMatch reports a pending match, GetMatchDetails returns its score, ranges and
 * offsets through out parameters, and SuccessfulMatch passes an outcome flag as an int.
 */
using System;

namespace Cars.WatchWithMe.NativeFingerPrintManager
{
    public interface INativeFingerprintManager
    {
        IntPtr Make(IntPtr micConfig);
        void Start(IntPtr audioFingerprintManager);
        void Stop(IntPtr audioFingerprintManager);
        void Free(IntPtr audioFingerprintManager);
        void AddKnownCodesForTimeOffsetWithBinary(IntPtr pAudioFingerPrintManager, uint timeOffset, Byte[] data, uint size);
        bool HasNewMatch(IntPtr pAudioFingerPrintManger);
        void GetMatchDetails(IntPtr pAudioFingerPrintManger, out int score, out int timeStart, out int timeEnd, out int recordStart, out int recordEnd, out uint timeOffset, out uint procOffset);
        void SuccessfulMatch(IntPtr pAudioFingerPrintManager, uint timeOffset, int wasSuccessful);
    }
}
