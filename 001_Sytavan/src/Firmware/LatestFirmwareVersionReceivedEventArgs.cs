/*
 * Serializable event data holding one version string, given once to the constructor and exposed as
 * a read-only property.
 */
namespace Firmware
{
    using System;
    using UnityEngine;

    [Serializable]
    public sealed class LatestFirmwareVersionReceivedEventArgs : EventArgs
    {
        public LatestFirmwareVersionReceivedEventArgs(string versionString)
        {
            this.VersionString = versionString;
        }

        #region Public Properties & Fields

        public string VersionString { get; private set; }

        #endregion
    }
}
