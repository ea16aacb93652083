/*
 * Maps parsed 'f'-type sistrs to FirmwareMessages by name, using a case-insensitive table that the
 * static constructor builds once.
 */
namespace Sytavan
{
    using System;
    using System.Collections.Generic;
    using Sytavan.Debug;

    internal static class FirmwareMessageFactory
    {
        private static readonly IDictionary<string, FirmwareMessage.FirmwareMessageType> FirmwareMessageTypesForSistrNames;

        #region Public Methods

        /// <summary>
        /// Logs an error and returns null when the type is not 'f' or the name is unknown. For
        /// example, "FirmwareProgress" matches the "firmwareprogress" entry.
        /// </summary>
        public static FirmwareMessage MakeFirmwareMessage(SistrFactory.ParsedSistr parsedSistr)
        {
            if (parsedSistr.Type == 'f')
            {
                if (!FirmwareMessageTypesForSistrNames.ContainsKey(parsedSistr.Name))
                {
                    DLog.Error("Could not make a firmware message, the name is not recognized: " + parsedSistr.Name);
                    return null;
                }

                var messageType = FirmwareMessageTypesForSistrNames[parsedSistr.Name];
                // The parsed sistr's data dictionary is passed on as the same instance, not
                // copied.
                return new FirmwareMessage(messageType, parsedSistr.DataDictionary); 
            }

            DLog.Error("Could not make a firmware message, the type is not recognized: " + parsedSistr.Type);
            return null;
        }

        #endregion

        static FirmwareMessageFactory()
        {
            // Each of the three names maps to one enum member. A new firmware message needs both
            // an enum member and an entry here.
            var messageSistrNameToType = new Dictionary<string, FirmwareMessage.FirmwareMessageType>(StringComparer.InvariantCultureIgnoreCase)
                                             {
                                                 { "firmwareprogress", FirmwareMessage.FirmwareMessageType.FirmwareProgress },
                                                 { "firmwarestatus", FirmwareMessage.FirmwareMessageType.FirmwareStatus },
                                                 { "firmwarestate", FirmwareMessage.FirmwareMessageType.FirmwareState }
                                             };

            FirmwareMessageTypesForSistrNames = messageSistrNameToType;
        }
    }
}
