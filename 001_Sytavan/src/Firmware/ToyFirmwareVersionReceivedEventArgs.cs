/*
 * Serializable event data pairing a toy with the firmware version string it reported.
 * ForceBandFirmwareVersionProvider raises it after reading the "vers" field of a version response.
 */
namespace Firmware
{
    using System;
    using Sytavan;
    using UnityEngine;
    
    [Serializable]
    public class ToyFirmwareVersionReceivedEventArgs : EventArgs
    {
        #region Public Properties & Fields

        public ToyFirmwareVersionReceivedEventArgs(IToy toy, string firmwareVersion)
        {
            this.FirmwareVersion = firmwareVersion;
            this.Toy = toy;
        }

        public string FirmwareVersion { get; private set; }

        public IToy Toy { get; private set; }

        #endregion Public Properties & Fields
    }
}
