/*
 * Event data carrying one float volume value.
 */
using System;

namespace Sytavan
{
    [Serializable]
    public class VolumeReceivedEventArgs : EventArgs
    {
        public VolumeReceivedEventArgs(float volume)
        {
            Volume = volume;
        }
        public float Volume
        {
            // Private setter means only the constructor assigns it here.
            get; private set;
        }
    }
}
