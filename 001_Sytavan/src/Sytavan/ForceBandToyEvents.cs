/*
 * Event argument types that carry values reported by the toy. Most hold one value passed to their
 * constructor unchanged. Two of them turn strings into enum values through a lookup table built
 * anew for each instance.
 */
using System;
using System.Collections.Generic;
using Sytavan.Util;

namespace Sytavan
{
    public class AnimateInChargerOptionFlagsReceivedEventArgs : EventArgs
    {
		/// <summary>
		/// Each member has one lowercase string in the table the constructor builds; a member added
		/// here is never produced unless the table gets a matching entry too.
		/// </summary>
		public enum AnimateInChargerOptionFlags
		{
			AutonomyInCradle,
            AutonomyOutCradle,
            LowBattFlash
		}

        /// <summary>
        /// The lookup is an ordinary Dictionary with the default comparer, so names must match
        /// exactly, including case.
        /// </summary>
        private IDictionary<string, AnimateInChargerOptionFlags> _stringToChargerOptionEnumMap;

        public List<AnimateInChargerOptionFlags> OptionFlags { get; private set; }
        public AnimateInChargerOptionFlagsReceivedEventArgs(string[] optionFlagStrings)
        {
            _stringToChargerOptionEnumMap = new Dictionary<string, AnimateInChargerOptionFlags>()
            {
                {"autonomyincradle", AnimateInChargerOptionFlags.AutonomyInCradle},
                {"autonomyoutcradle", AnimateInChargerOptionFlags.AutonomyOutCradle},
                {"lowbattflash", AnimateInChargerOptionFlags.LowBattFlash}
            };

            // Unknown strings are skipped silently, while order and duplicates are kept. For
            // example, ["lowbattflash", "foo", "autonomyincradle"] gives [LowBattFlash,
            // AutonomyInCradle].
            var optionFlagList = new List<AnimateInChargerOptionFlags>();
            for (int i = 0; i < optionFlagStrings.Length; i++)
            {
                AnimateInChargerOptionFlags opt;
                if (_stringToChargerOptionEnumMap.TryGetValue(optionFlagStrings[i], out opt))
                {
                    optionFlagList.Add(opt);
                }
            }
            OptionFlags = optionFlagList;
        }
    }

    public class SoundTriggeredEventArgs : EventArgs
    {
		public int SectorIndex { get; private set; }
        public SoundTriggeredEventArgs(int sectorIndex)
        {
			SectorIndex = sectorIndex;
        }
    }

    [Serializable]
    public class BatteryStateChangedEventArgs : EventArgs
    {
		private IDictionary<string, BatteryState> _batteryStateNameToEnumMap;
        public BatteryState BatteryState { get; private set; }

        public BatteryStateChangedEventArgs(string batteryState)
        {
			// The short names are mapped exactly: "crit" becomes Critical and "notcharging"
			// becomes NotCharging; "Low" in capitals matches nothing.
			_batteryStateNameToEnumMap = new Dictionary<string, BatteryState>()
			{
				{"ok", Sytavan.BatteryState.OK},
				{"low", Sytavan.BatteryState.Low},
				{"crit", Sytavan.BatteryState.Critical},
				{"charged", Sytavan.BatteryState.Charged},
				{"charging", Sytavan.BatteryState.Charging},
				{"notcharging", Sytavan.BatteryState.NotCharging}
			};

			BatteryState b = BatteryState.Unknown;
			_batteryStateNameToEnumMap.TryGetValue(batteryState, out b);
			this.BatteryState = b;
		}
    }

    /// <summary>
    /// Holds the name as given, with no trimming or validation.
    /// </summary>
    public class BluetoothNameReceivedEventArgs : EventArgs
    {
        public string Name { get; private set; }

        public BluetoothNameReceivedEventArgs(string name)
        {
            this.Name = name;
        }
    }

    [Serializable]
    public sealed class CapacitiveTouchReceivedEventArgs : EventArgs
    {
        public CapacitiveTouchLocation Location { get; private set; }

        public CapacitiveTouchReceivedEventArgs(CapacitiveTouchLocation location)
        {
            this.Location = location;
        }
    }

    [Serializable]
    public class ChassisIDReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// The id is stored already as an int; any parsing from text happens before this
        /// constructor is called.
        /// </summary>
        public int ChassisID { get; private set; }
        public ChassisIDReceivedEventArgs(int chassisID)
        {
            this.ChassisID = chassisID;
        }
    }

    [Serializable]
    public class FCBCRCReceivedEventArgs : EventArgs
    {
        public string FCBCRC { get; private set; }
        public FCBCRCReceivedEventArgs(string fcbcrc)
        {
            this.FCBCRC = fcbcrc;
        }
    }

    [Serializable]
    public class MACAddressReceivedEventArgs : EventArgs
    {
        public string MACAddress { get; private set; }
        public MACAddressReceivedEventArgs(string macaddress)
        {
            this.MACAddress = macaddress;
        }
    }

    public class MCUStatusEventArgs : EventArgs
    {
        public MCUStatus MCUStatus { get; private set; }
        public MCUStatusEventArgs(MCUStatus mcuStatus)
        {
            MCUStatus = mcuStatus;
        }
    }
    
    public class ManeuverDetectedEventArgs : EventArgs
    {
        public ManeuverID ManeuverId { get; private set; }
        public ManeuverDetectedEventArgs(ManeuverID maneuverId)
        {
            this.ManeuverId = maneuverId;
        }
    }

    [Serializable]
    public class ModelReceivedEventArgs : EventArgs
    {
        public int Model { get; private set; }
        public ModelReceivedEventArgs(int model)
        {
            this.Model = model;
        }
    }

    public class FirmwareVersionEventArgs : EventArgs
    {
        public string Version { get; private set; }
        public FirmwareVersionEventArgs(string version)
        {
            this.Version = version;
        }
    }
}
