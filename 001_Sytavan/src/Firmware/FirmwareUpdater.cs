/*
 * Runs a firmware update for one toy through the native bridge and reports progress, completion
 * and failure as events. StartFirmwareUpdate asks ToyBox to put the toy away, and
 * ToyBox_ToyPutAway then sends an 'f'-type "firmwareupdate" sistr carrying CachedFirmwareFilepath
 * and the toy name. Replies arrive on NativeBridge.ReceivedSistr, where 'f'-type sistrs become
 * FirmwareMessages that are dispatched to progress or status handling. After a reported failure,
 * the updater listens again and asks for the Bluetooth state. It repeats the update request once a
 * "getbthstate" reply says "on".
 */
namespace Firmware
{
    using System;
    using System.Collections.Generic;

    using Sytavan;
    using Sytavan.Bridge;
    using Sytavan.Debug;

    public class FirmwareUpdater : IFirmwareUpdater
    {
        public event EventHandler<EventArgs> FirmwareUpdateComplete;

        public event EventHandler<EventArgs> FirmwareUpdateFailed;

        public event EventHandler<FirmwareUpdateProgressChangedEventArgs> FirmwareUpdateProgressChanged;
        
        private readonly IToy toy;
        /// <summary>
        /// Captured at construction so that both the first request and any retry send the same
        /// robot name.
        /// </summary>
        private string toyName;
        /// <summary>
        /// Set after a failure is reported. While it is true, a "getbthstate" reply with state "on"
        /// starts a retry.
        /// </summary>
        private bool updateFailed;

        public FirmwareUpdater(IToy toy)
        {
            this.toy = toy;
            this.toyName = toy.Name;
        }

        /// <summary>
        /// Must be set before StartFirmwareUpdate. It is read each time a request is sent,
        /// including retries.
        /// </summary>
        public string CachedFirmwareFilepath { get; set; }

        public void StartFirmwareUpdate()
        {
            if (this.toy == null)
            {
                this.RequestFirmwareUpdate(toyName, this.CachedFirmwareFilepath);
            }
            else
            {
                // Subscribing before PutAway means the handler is in place even if the put-away
                // event is raised during that call.
                ToyBox.Instance.ToyPutAway += this.ToyBox_ToyPutAway;
                ToyBox.Instance.PutAway(this.toy, false);
            }
        }

        #region Private Instance Methods

        /// <summary>
        /// Handles every sistr the bridge receives while subscribed. Only 'f'-type sistrs and
        /// "getbthstate" replies during a failed state lead to any action.
        /// </summary>
        private void NativeBridge_BridgeReceivedSistr(object sender, ReceivedSistrEventArgs e)
        {
            if (e.Sistr.Type == 'f')
            {
                var firmwareMessage = FirmwareMessageFactory.MakeFirmwareMessage(e.Sistr);
                this.HandleFirmwareMessage(firmwareMessage);
            }
            else if (e.Sistr.Name == "getbthstate" && updateFailed)
            {
                var state = e.Sistr.DataDictionary["state"];
                if (state == "on")
                {
                    this.RequestFirmwareUpdate(toyName, this.CachedFirmwareFilepath);
                    // Cleared so that later Bluetooth state replies do not start further retries
                    // until another failure is reported.
                    updateFailed = false;
                }
            }
        }

        private void HandleFirmwareMessage(FirmwareMessage firmwareMessage)
        {
            switch (firmwareMessage.Type)
            {
                case FirmwareMessage.FirmwareMessageType.FirmwareProgress:
                    // Progress arrives as text in the "progress" entry. For example, "42" becomes
                    // 42 in the raised event.
                    var progress = firmwareMessage.Data["progress"];
                    this.SendProgressChanged(int.Parse(progress));
                    break;
                case FirmwareMessage.FirmwareMessageType.FirmwareState:
                    // not using this right now for anything. It is just an acknowledgement from the bridge that it is
                    // updating.
                    break;
                case FirmwareMessage.FirmwareMessageType.FirmwareStatus:
                    var status = firmwareMessage.Data["status"];
                    // Any status other than "complete" or "fail" leaves the subscription and
                    // events untouched.
                    if (status == "complete")
                    {
                        this.SendUpdateComplete();
                    }
                    else if (status == "fail")
                    {
                        this.SendFirmwareUpdateFailed();
                    }

                    break;
                default:
                    break;
            }
        }

        private void SendProgressChanged(int newProgress)
        {
            if (this.FirmwareUpdateProgressChanged != null)
            {
                this.FirmwareUpdateProgressChanged(this, new FirmwareUpdateProgressChangedEventArgs { NewProgress = newProgress });
            }
        }

        private void SendUpdateComplete()
        {
            // Unsubscribing before the event is raised stops further bridge messages from reaching
            // this instance once the update is done.
            NativeBridge.ReceivedSistr -= NativeBridge_BridgeReceivedSistr;

            if (this.FirmwareUpdateComplete != null)
            {
                this.FirmwareUpdateComplete(this, EventArgs.Empty);
            }
        }

        private void SendFirmwareUpdateFailed()
        {
            NativeBridge.ReceivedSistr -= NativeBridge_BridgeReceivedSistr;

            if (this.FirmwareUpdateFailed != null)
            {
                this.FirmwareUpdateFailed(this, EventArgs.Empty);
            }

            // Asks for the Bluetooth state and listens again, so the handler can repeat the update
            // request when the reply reports "on".
            NativeBridge.ReadBluetoothState();
            NativeBridge.ReceivedSistr += NativeBridge_BridgeReceivedSistr;
            updateFailed = true;            
        }

        private void RequestFirmwareUpdate(string toyName, string filepath)
        {
            // Removing and then adding keeps a single subscription, because removing a handler
            // that is not attached does nothing and retries call this method again.
            NativeBridge.ReceivedSistr -= NativeBridge_BridgeReceivedSistr;
            NativeBridge.ReceivedSistr += NativeBridge_BridgeReceivedSistr;

            var parameters = new Dictionary<string, string> { { "filepath", filepath }, { "robotname", toyName } };
            var sistr = SistrFactory.MakeSistr('f', "firmwareupdate", parameters);
            NativeBridge.SendSistr(IntPtr.Zero, sistr);
        }

        private void ToyBox_ToyPutAway(object sender, ToyPutAwayEventArgs e)
        {
            // One-shot subscription: removing it here stops a later put-away from sending another
            // update request.
            ToyBox.Instance.ToyPutAway -= this.ToyBox_ToyPutAway;
            this.RequestFirmwareUpdate(toyName, this.CachedFirmwareFilepath); 
        }

        #endregion
    }
}
