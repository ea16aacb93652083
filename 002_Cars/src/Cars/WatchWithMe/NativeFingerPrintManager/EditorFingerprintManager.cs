/*
 * No-op INativeFingerprintManager for running in the editor without a native library. Make returns
 * IntPtr.Zero, HasNewMatch always returns false, GetMatchDetails reports zeros, and every other
 * call does nothing.
 */
using System;

namespace Cars.WatchWithMe.NativeFingerPrintManager
{
    public class EditorFingerprintManager : INativeFingerprintManager
    {
        public void AddKnownCodesForTimeOffsetWithBinary(IntPtr pAudioFingerPrintManager, uint timeOffset, byte[] data, uint size)
        {
        }

        public void Free(IntPtr audioFingerprintManager)
        {
        }

        public void GetMatchDetails(IntPtr pAudioFingerPrintManger, out int score, out int timeStart, out int timeEnd, out int recordStart, out int recordEnd, out uint timeOffset, out uint procOffset)
        {
            // C# requires every out parameter to be assigned, so all seven are set to zero.
            score = 0;
            timeStart = 0;
            timeEnd = 0;
            recordStart = 0;
            recordEnd = 0;
            timeOffset = 0;
            procOffset = 0;
        }

        public bool HasNewMatch(IntPtr pAudioFingerPrintManger)
        {
            // A constant false means no match is ever reported in the editor.
            return false;
        }

        public IntPtr Make(IntPtr micConfig)
        {
            return IntPtr.Zero;
        }

        public void Start(IntPtr audioFingerprintManager)
        {
        }

        public void Stop(IntPtr audioFingerprintManager)
        {
        }

        public void SuccessfulMatch(IntPtr pAudioFingerPrintManager, uint timeOffset, int wasSuccessful)
        {
        }
    }
}
