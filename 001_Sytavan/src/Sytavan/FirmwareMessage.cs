/*
 * Holds a firmware message's kind and its string data, as built by FirmwareMessageFactory.
 * FirmwareUpdater reads "progress" or "status" from Data, depending on Type.
 */
namespace Sytavan
{
    using System.Collections.Generic;

    public class FirmwareMessage
    {
        #region Nested Classes

        public enum FirmwareMessageType
        { 
            FirmwareStatus, 
            FirmwareProgress,
            FirmwareState
        }

        #endregion

        #region Public Properties & Fields

        public FirmwareMessageType Type { get; private set; }

        /// <summary>
        /// This is the same dictionary instance that was passed to the constructor.
        /// </summary>
        public IDictionary<string, string> Data { get; private set; }

        #endregion

        #region Public Constructors & Destructors

        public FirmwareMessage(FirmwareMessageType type, IDictionary<string, string> data)
        {
            this.Type = type;
            this.Data = data;
        }

        #endregion
    }
}
