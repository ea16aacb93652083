/*
 * Asks a toy for its main-app firmware version and raises ToyFirmwareReceived with the answer.
 * RequestToyFirmware subscribes to the constructor's toy's responses and sends a
 * "fwgetversmainapp" command sistr. When a FirmwareGetVersion response arrives, its "vers" value
 * is taken. The handler then unsubscribes, and the event carries the toy and that version string.
 */
namespace Firmware
{
    using System;

    using Sytavan;

    using UnityEngine;

    public class ForceBandFirmwareVersionProvider : IToyFirmwareVersionProvider
    {
        public event EventHandler<ToyFirmwareVersionReceivedEventArgs> ToyFirmwareReceived;

        private IToy _toy;

        public ForceBandFirmwareVersionProvider(IToy toy)
        {
            _toy = toy;
        }

        public void RequestToyFirmware(IToy toy)
        {
            // The toy given to the constructor must also implement ISistrSender, because the next
            // line casts it to that interface to send the command.
            _toy.ReceivedResponse += Toy_ReceivedResponse;
            ((ISistrSender)this._toy).SendSistr(SistrFactory.MakeCommandSistr("fwgetversmainapp"));
        }

        private void Toy_ReceivedResponse(object sender, ToyReceivedResponseEventArgs e)
        {
            var responseType = e.Response.Type;
            switch (responseType)
            {
                case Response.ResponseType.FirmwareGetVersion:
                    // example:
                    // 2016-09-21 18:18:03.445 BoltTein[851:122670] Received response - id: 106, type: fwgetversmainapp, result: 1, data: [vers: v3s], sequenceNumber: 5585, response: 1
                    var version = e.Response.Data["vers"];
                    // Responses of other types are ignored, so the subscription stays in place
                    // until a version response arrives.
                    this.HandleToyReceivedVersion(version);
                    break;
                default:
                    break;
            }
        }

        private void HandleToyReceivedVersion(string version)
        {
            _toy.ReceivedResponse -= Toy_ReceivedResponse;
            if (ToyFirmwareReceived != null)
            {
                ToyFirmwareReceived(this, new ToyFirmwareVersionReceivedEventArgs(_toy, version));
            }
        }
    }
}
