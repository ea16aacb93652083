/*
 * Turns a parsed 'b'-type sistr into a BridgeMessage by looking up its name in a table that the
 * static constructor builds once.
 */
using System;

namespace Sytavan
{
    using System;
    using System.Collections.Generic;

    using Sytavan.Debug;

    public class BridgeMessageFactory
    {
        /// <summary>
        /// Keys match case-insensitively, so "GetBthState" and "getbthstate" map to the same type.
        /// </summary>
        private static readonly IDictionary<string, BridgeMessage.BridgeMessageType> BridgeMessageTypesForSistrNames;

        #region Public Methods

        /// <summary>
        /// Logs an error and returns null when the type is not 'b' or the name is not in the table,
        /// so callers must handle a null result.
        /// </summary>
        public static BridgeMessage MakeBridgeMessage(SistrFactory.ParsedSistr parsedSistr)
        {
            if (parsedSistr.Type == 'b')
            {
                if (!BridgeMessageTypesForSistrNames.ContainsKey(parsedSistr.Name))
                {
                    DLog.Error("Could not make an bridge message, the name is not recognized: " + parsedSistr.Name);
                    return null;
                }

                var messageType = BridgeMessageTypesForSistrNames[parsedSistr.Name];
                // The parsed sistr's data dictionary is handed on as the same instance, not
                // copied.
                return new BridgeMessage(messageType, parsedSistr.DataDictionary); 
            }

            DLog.Error("Could not make a bridge message, the type is not recognized: " + parsedSistr.Type);
            return null;
        }

        #endregion

        static BridgeMessageFactory()
        {
            // Only two names are recognised. Adding a message type means adding an enum member and
            // an entry here.
            var messageSistrNameToType = new Dictionary<string, BridgeMessage.BridgeMessageType>(StringComparer.InvariantCultureIgnoreCase)
                                             {
                                                 { "getbthstate", BridgeMessage.BridgeMessageType.GetBluetoothState },
                                                 { "getbuildid", BridgeMessage.BridgeMessageType.GetBuildId },
                                             };

            BridgeMessageTypesForSistrNames = messageSistrNameToType;
        }
    }
}
