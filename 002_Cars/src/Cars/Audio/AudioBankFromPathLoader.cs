/*
 * Reads a sound bank file into a pinned managed array and passes its address to
 * AkSoundEngine.LoadBank. Pinning stops the garbage collector from moving the bytes while the
 * engine uses them. The handle is kept in _pinnedArray, and UnLoadAudioBank frees it only after
 * UnloadBank reports success. Loading again first unloads a bank that is already loaded.
 */
using UnityEngine;
using System.IO;
using System.Runtime.InteropServices;

namespace Cars.Audio
{
    public class AudioBankFromPathLoader
    {
        private GCHandle _pinnedArray;
        private uint _bankID;

        // Platform data in banks must be aligned to this value.                    
        const long AK_BANK_PLATFORM_DATA_ALIGNMENT = 16;
        // Mask for testing proper alignment of platform data                       
        const long AK_BANK_PLATFORM_DATA_ALIGNMENT_MASK = (AK_BANK_PLATFORM_DATA_ALIGNMENT - 1);

        private System.IntPtr _inMemoryBankPtr = System.IntPtr.Zero;

        public void LoadAudioBank(string path)
        {
            if (File.Exists(path))
            {
                if (_inMemoryBankPtr != System.IntPtr.Zero)
                { //be sure old bank gets removed.
                    UnLoadAudioBank();
                }
                var file = File.ReadAllBytes(path);
                
                _pinnedArray = GCHandle.Alloc(file, GCHandleType.Pinned);
                _inMemoryBankPtr = _pinnedArray.AddrOfPinnedObject();
                uint bankSize = (uint)file.Length;

                // The bank in memory must be aligned on AK_BANK_PLATFORM_DATA_ALIGNMENT
                if ((_inMemoryBankPtr.ToInt64() & AK_BANK_PLATFORM_DATA_ALIGNMENT_MASK) != 0)
                {
                    // The copy buffer is 16 bytes larger, so some start offset from 0 to 15 is
                    // aligned and the whole file still fits after it.
                    byte[] memAligned = new byte[file.Length + AK_BANK_PLATFORM_DATA_ALIGNMENT];
                    GCHandle pinnedMemAligned = GCHandle.Alloc(memAligned, GCHandleType.Pinned);
                    System.IntPtr memAlignedPtr = pinnedMemAligned.AddrOfPinnedObject();
                    int shift = 0;
                    if ((memAlignedPtr.ToInt64() & AK_BANK_PLATFORM_DATA_ALIGNMENT_MASK) != 0)
                    {
                        // Rounds up to the next multiple of 16. For example, an address ending
                        // 0x28 becomes 0x30: (40 + 15) & ~15 = 48, so the shift is 8.
                        long alignedPtr = ((memAlignedPtr.ToInt64() + AK_BANK_PLATFORM_DATA_ALIGNMENT - 1) & ~(AK_BANK_PLATFORM_DATA_ALIGNMENT - 1));
                        shift = (int)(alignedPtr - memAlignedPtr.ToInt64());
                        memAlignedPtr = new System.IntPtr(alignedPtr);
                    }
                    System.Array.Copy(file, 0, memAligned, shift, file.Length);

                    _inMemoryBankPtr = memAlignedPtr;
                    // The first pin is freed only after the aligned copy is pinned. bankSize stays
                    // the file length because the padding is not part of the bank.
                    _pinnedArray.Free();
                    _pinnedArray = pinnedMemAligned;
                }

                AkSoundEngine.LoadBank(_inMemoryBankPtr, bankSize, out _bankID);
            }
        }


        public void UnLoadAudioBank()
        {
            AKRESULT result = AkSoundEngine.UnloadBank(_bankID, _inMemoryBankPtr);
            if (result == AKRESULT.AK_Success)
            {
                _pinnedArray.Free();
            }
        }
    }
}
