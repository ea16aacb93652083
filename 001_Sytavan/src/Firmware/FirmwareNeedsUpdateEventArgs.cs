/*
 * Event data carrying one file path, set once by the constructor and read-only to outside code
 * after that.
 */
namespace Firmware
{
    using System;

    public sealed class FirmwareNeedsUpdateEventArgs : EventArgs
    {
        public FirmwareNeedsUpdateEventArgs(string filepath)
        {
            this.Filepath = filepath;
        }

        #region Public Properties & Fields

        public string Filepath { get; private set; }

        #endregion
    }
}
