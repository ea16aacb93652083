/*
 * Declares two contracts: a firmware updater that reports completion, failure and progress through
 * events, and a provider whose toy firmware request is answered through its ToyFirmwareReceived
 * event.
 */
namespace Firmware
{
    using System;

    public interface IFirmwareUpdater
    {
        event EventHandler<EventArgs> FirmwareUpdateComplete;

        event EventHandler<EventArgs> FirmwareUpdateFailed;

        event EventHandler<FirmwareUpdateProgressChangedEventArgs> FirmwareUpdateProgressChanged;

        string CachedFirmwareFilepath { get; set; }

        void StartFirmwareUpdate();
    }

    public interface IToyFirmwareVersionProvider
    {
        event EventHandler<ToyFirmwareVersionReceivedEventArgs> ToyFirmwareReceived;

        void RequestToyFirmware(Sytavan.IToy toy);
    }
}
