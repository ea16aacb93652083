/*
 * Serializable event data holding one file path, fixed by the constructor and read-only to outside
 * code after that.
 */
namespace Firmware
{
    using System;
    using UnityEngine;

    [Serializable]
    public sealed class LatestFirmwareFilepathReceivedEventArgs : EventArgs
    {
        public LatestFirmwareFilepathReceivedEventArgs(string filepath)
        {
            this.Filepath = filepath;
        }

        #region Public Properties & Fields

        public string Filepath { get; private set; }

        #endregion
    }
}
