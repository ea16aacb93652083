/*
 * Event argument types for toy adapter reports: an audio CRC, a Wi-Fi MAC string, and the block,
 * header and CRC of the last audio block. Private setters fix each value at construction.
 */
using System;
using UnityEngine;

namespace Cars.ToyAdapter {
  [Serializable]
  public class AudioCRCEventArgs : EventArgs {
    public AudioCRCEventArgs(uint audioCRC) {
      AudioCRC = audioCRC;
    }

    public uint AudioCRC { get; private set; }
  }

  [Serializable]
  public class WifiMACEventArgs : EventArgs {
    public WifiMACEventArgs(string wifiMAC) {
      WifiMAC = wifiMAC;
    }

    public string WifiMAC { get; private set; }
  }

  [Serializable]
  public class LastAudioBlockReceived : EventArgs {
    public LastAudioBlockReceived(uint block, uint header, uint crc) {
      Block = block;
      Header = header;
      CRC = crc;
    }
    public uint Block { get; private set; }
    public uint Header { get; private set; }
    public uint CRC { get; private set; }
  }
}
