/*
 * Asks the native bridge for the Bluetooth state with a 'b'-type "getbthstate" sistr and reports
 * the answer through the static BluetoothStatusUpdated event.
 */
namespace Sytavan
{
    using System;

    using Sytavan.Bridge;
    using Sytavan.Debug;

    public static class BluetoothStatusProvider
    {
        public static event EventHandler<BluetoothStatusEventArgs> BluetoothStatusUpdated;

        public static void RequestBluetoothStatus()
        {
            DLog.Verbose("Requesting Bluetooth Status");
            // Removing and then adding keeps a single subscription across repeated requests. The
            // handler is never detached, so any later "getbthstate" reply also raises the event.
            NativeBridge.ReceivedSistr -= NativeBridge_ReceivedSistr;
            NativeBridge.ReceivedSistr += NativeBridge_ReceivedSistr;
            NativeBridge.SendSistr(SistrFactory.MakeSistr('b', "getbthstate", null));
        }

        #region Private Instance Methods

        private static void NativeBridge_ReceivedSistr(object sender, ReceivedSistrEventArgs e)
        {
            if (e.Sistr.Name == "getbthstate")
            {
                // got BT Settings
                DLog.Verbose("Result: " + e.Sistr.DataDictionary["state"]);
                // Only the exact text "on" counts as enabled, and every other value reports false.
                bool enabled = e.Sistr.DataDictionary["state"] == "on";
                if (BluetoothStatusUpdated != null)
                {
                    BluetoothStatusUpdated(sender, new BluetoothStatusEventArgs(enabled));
                }
            }
        }

        #endregion
    }
}
