/*
 * Serializable event data holding one float percentage, fixed by the constructor and read-only to
 * outside code.
 */
namespace Sytavan
{
    using System;

    [Serializable]
    public class BatteryPercentageReceivedEventArgs : EventArgs
    {
        public BatteryPercentageReceivedEventArgs(float percent)
        {
            this.Percent = percent;
        }

        #region Public Properties & Fields

        public float Percent { get; private set; }

        #endregion
    }
}
