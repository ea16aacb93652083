/*
 * Waits for the timeline and event-data text from MovieDataProviderBehaviour, which can arrive in
 * either order. Once both are present, it parses them with MovieEventDataImporter and raises
 * MovieImportDataReady. A flag per file records arrival. StartedDataLoad clears the flags so a new
 * load never mixes with leftovers from the previous one. The flags are cleared again after each
 * successful send.
 */
using System;
using UnityEngine;

namespace Cars.WatchWithMe
{
    public class MovieEventDataImporterBehaviour : MonoBehaviour
    {
        public event EventHandler<MovieEventDataImportedEventArgs> MovieImportDataReady;

        [SerializeField]
        MovieDataProviderBehaviour _movieDataProvider = null;
        MovieEventDataImporter _dataImporter;

        bool _timelineDataLoaded;
        bool _eventDataLoaded;
        string _timelineData;
        string _eventData;

        private void Start()
        {
            _movieDataProvider.StartedDataLoad += MovieDataProvider_StartedDataLoad;
            _movieDataProvider.TimelineLoaded += MovieDataProvider_TimelineLoaded;
            _movieDataProvider.EventDataLoaded += MovieDataProvider_EventDataLoaded;
        }

        private void OnDestroy()
        {
            _movieDataProvider.StartedDataLoad -= MovieDataProvider_StartedDataLoad;
            _movieDataProvider.TimelineLoaded -= MovieDataProvider_TimelineLoaded;
            _movieDataProvider.EventDataLoaded -= MovieDataProvider_EventDataLoaded;
        }

        private void MovieDataProvider_StartedDataLoad(object sender, EventArgs e)
        {
            // Resetting at the start of each load means both files must arrive again before
            // anything is sent.
            ClearData();
        }

        private void MovieDataProvider_TimelineLoaded(object sender, MovieTimelineLoaded e)
        {
            _timelineData = e.Data;
            _timelineDataLoaded = true;

            SendDataIfAllLoaded();
        }

        private void MovieDataProvider_EventDataLoaded(object sender, MovieEventDataLoaded e)
        {
            _eventData = e.Data;
            _eventDataLoaded = true;

            SendDataIfAllLoaded();
        }

        private void SendDataIfAllLoaded()
        {
            // Whichever file arrives second triggers the parse. If parsing throws, the exception
            // leaves this handler before ClearData runs.
            if(_timelineDataLoaded && _eventDataLoaded)
            {
                _dataImporter = new MovieEventDataImporter();
                MovieEventData[] timestampDataList = _dataImporter.GetMovieEventData(_timelineData, _eventData);
                SendEvents(timestampDataList);
                ClearData();
            }
        }

        private void SendEvents(MovieEventData[] movieEventData)
        {
            MovieImportDataReady.Raise(this, new MovieEventDataImportedEventArgs()
            {
                MovieEventDataList = movieEventData
            });
        }

        private void ClearData()
        {
            // The flags are what gate SendDataIfAllLoaded, so clearing them blocks a second send
            // until both files reload.
            _timelineDataLoaded = false;
            _eventDataLoaded = false;
            _timelineData = null;
            _dataImporter = null;
            _dataImporter = null;
        }
    }
}
