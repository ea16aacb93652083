/*
 * Carries a MAC address string, unchanged, to MacAddressReceived handlers.
 */
using System;


namespace Sytavan
{
    public class MacAddressEventArgs : EventArgs
    {
        public MacAddressEventArgs(string value) { MacAddress = value; }
        public string MacAddress { get; private set; }
    }
}
