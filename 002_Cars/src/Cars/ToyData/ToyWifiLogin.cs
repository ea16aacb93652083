/*
 * Turns the two hex strings built from the toy's Wi-Fi answer into a network name and a password.
 * GetNetworkName adds the last character to a fixed prefix. GetNetworkPassword uses the
 * second-to-last character as a key into _pwLookup and adds the last character after the entry.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Cars.ToyData
{
    public static class ToyWifiLogin
    {
        /// <summary>
        /// Keys are upper-case hex digits, so any other character throws KeyNotFoundException.
        /// </summary>
        private static Dictionary<string, string> _pwLookup = new Dictionary<string, string>(){
            { "0", "jackson" },
            { "1", "fillmore" },
            { "2", "towmater" },
            { "3", "chickhicks" },
            { "4", "cruzramirez" },
            { "5", "victory" },
            { "6", "pistoncup" },
            { "7", "racecar" },
            { "8", "pitstop" },
            { "9", "ultimate" },
            { "A", "speedway" },
            { "B", "airwrench" },
            { "C", "champion" },
            { "D", "sheriff" },
            { "E", "racetrack" },
            { "F", "cozycone" }
        };

        public static string GetNetworkName(string wifiMac)
        {
            var number = wifiMac.Substring(wifiMac.Length - 1);
            var networkType = "lightning";
            return networkType + number;
        }

        /// <summary>
        /// Needs at least two characters. For example, "3F" gives the entry for "3" followed by
        /// "F".
        /// </summary>
        public static string GetNetworkPassword(string wifiMac)
        {
            var first = wifiMac.Substring(wifiMac.Length - 2, 1);
            var second = wifiMac.Substring(wifiMac.Length - 1, 1);
            return _pwLookup[first] + second;
        }
    }
}
