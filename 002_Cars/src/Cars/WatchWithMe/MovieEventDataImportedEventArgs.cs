/*
 * Carries the parsed timeline entries once an import finishes.
 */
using System;

namespace Cars.WatchWithMe
{
    public class MovieEventDataImportedEventArgs : EventArgs
    {
        public MovieEventData[] MovieEventDataList { get; set; }
    }
}
