/*
 * Event data with one settable integer progress value, which FirmwareUpdater parses from the
 * bridge's progress messages.
 */
namespace Firmware
{
    using System;

    public sealed class FirmwareUpdateProgressChangedEventArgs : EventArgs
    {
        public int NewProgress { get; set; }
    }
}
