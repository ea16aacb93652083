/*
 * Event data holding whether Bluetooth is enabled. BluetoothStatusProvider sets it to true only
 * when a "getbthstate" reply's state is "on".
 */
namespace Sytavan
{
    using System;

    public sealed class BluetoothStatusEventArgs : EventArgs
    {
        public BluetoothStatusEventArgs(bool enabled)
        {
            this.BluetoothEnabled = enabled;
        }

        #region Public Properties & Fields

        public bool BluetoothEnabled { get; private set; }

        #endregion
    }
}
