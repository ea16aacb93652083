/*
 * Holds a bridge message's type and its key-value data, as built by BridgeMessageFactory from a
 * 'b'-type sistr.
 */
namespace Sytavan
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    public class BridgeMessage
    {
        #region Nested Classes

        public enum BridgeMessageType
        {
            GetBluetoothState,
            GetBuildId
        }

        #endregion

        #region Public Properties & Fields

        public BridgeMessageType Type { get; private set; }

        /// <summary>
        /// This is the same dictionary instance that was passed to the constructor.
        /// </summary>
        public IDictionary<string, string> Data { get; private set; }

        #endregion

        #region Public Constructors & Destructors

        public BridgeMessage(BridgeMessageType type, IDictionary<string, string> data)
        {
            this.Type = type;
            this.Data = data;
        }

        #endregion

        #region Public Instance Methods

        /// <summary>
        /// Formats as, for example, [BridgeMessage: Type=GetBluetoothState,
        /// Data=&lt;state=on;&gt;]. Data must not be null, because the loop enumerates it.
        /// </summary>
        public override string ToString()
        {
            var dataBuilder = new StringBuilder("<");
            foreach (var keyPair in Data)
            {
                dataBuilder.AppendFormat("{0}={1};", keyPair.Key, keyPair.Value);
            }
            dataBuilder.Append(">");
            return string.Format("[BridgeMessage: Type={0}, Data={1}]", Type, dataBuilder);
        }

        #endregion
    }
}
