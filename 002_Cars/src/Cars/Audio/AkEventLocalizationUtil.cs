/*
 * Builds an in-memory map from event IDs to per-language replacement IDs out of a text file, then
 * answers lookups against it. The file is read in blocks: a header line containing '<' gives the
 * parent ID, and the 'language,id' lines after it are scanned by GetNextLanguageEventId.
 * GetLocalizedEventID returns the mapped ID, or the input unchanged when it has no entry.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

namespace Cars.Audio
{
    public class AkEventLocalizationUtil
    {
        private Dictionary<uint, uint> _eventLookup = new Dictionary<uint, uint>();

        public bool LoadLocalizedEventData(SystemLanguage language, string filePath)
        {
            if (!File.Exists(filePath))
            {
                return false;
            }
            // A missing file returns before this line and keeps the old map. Otherwise the map is
            // emptied, so a second load replaces entries rather than merging them.
            _eventLookup.Clear();
            using (TextReader tr = new StreamReader(filePath))
            {
                string line;
                while ((line = tr.ReadLine()) != null)
                {
                    if (line.Contains("<")) //has start identifier
                    {
                        // Drops one character from each end of the header, so "<123>" gives
                        // Substring(1, 3) = "123".
                        uint parent = uint.Parse(line.Substring(1, line.Length - 2));
                        uint localized = GetNextLanguageEventId(tr, language);
                        // A block with no line for the language stores 0. A parent ID that appears
                        // twice makes Add throw.
                        _eventLookup.Add(parent, localized);
                    }
                }
            }

            return _eventLookup.Count > 0;
        }

        public uint GetLocalizedEventID(uint eventID)
        {
            if (_eventLookup.ContainsKey(eventID))
            {
                return _eventLookup[eventID];
            }
            return eventID;
        }

        /// <summary>
        /// Reads "language,id" lines until a match; a line with fewer than two parts returns 0 and
        /// ends the search, and so does the next block's header, which is left for the caller.
        /// </summary>
        private uint GetNextLanguageEventId(TextReader tr, SystemLanguage language)
        {
            string line;
            while (tr.Peek() != '<' && (line = tr.ReadLine()) != null)
            {
                string[] parts = line.Split(',');
                if (parts.Length < 2)
                {
                    return 0;
                }
                int eventLanguage = int.Parse(parts[0]);
                if (eventLanguage == (int)language)
                {
                    return uint.Parse(parts[1]);
                }
            }
            return 0;
        }
    }
}
