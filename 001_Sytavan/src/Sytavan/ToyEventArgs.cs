using System;

namespace Sytavan
{
    public class VersionReceivedEventArgs : EventArgs
    {
        public VersionReceivedEventArgs(int major, int minor)
        {
            Major = major;
            Minor = minor;
        }

        public int Major { get; private set; }

        public int Minor { get; private set; }
    }

    public class WifiMACReceivedEventArgs : EventArgs
    {
        public WifiMACReceivedEventArgs(string wifiMAC)
        {
            WifiMAC = wifiMAC;
        }

        public string WifiMAC { get; private set; }
    }

    /// <summary>
    /// A toy was put away; Accidental is true when the app did not ask for it.
    /// </summary>
    public class ToyPutAwayEventArgs : EventArgs
    {
        public ToyPutAwayEventArgs(IToy toy, bool accidental)
        {
            Toy = toy;
            Accidental = accidental;
        }

        public IToy Toy { get; private set; }

        public bool Accidental { get; private set; }
    }
}
