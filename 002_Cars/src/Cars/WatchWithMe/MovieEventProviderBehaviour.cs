/*
 * Unity component that feeds imported movie event data into a MovieEventProvider and forwards its
 * notifications through the base class. Awake creates the shared dictionary and hooks the
 * importer. Start builds the provider around that same dictionary, with the movie listener as the
 * timeline source, so later imports refill the instance the provider reads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Cars.Utils;

namespace Cars.WatchWithMe
{
    public class MovieEventProviderBehaviour : AbstractNotificationEventProviderBehaviour
    {
        private INotificationEventProvider _movieEventProvider;
        private RandomIntGenerator _randomIntGenerator = new RandomIntGenerator();
        [SerializeField]
        private MovieEventDataImporterBehaviour _dataImporter;
        [SerializeField]
        private MovieListenerBehaviour _movieListener;
        private Dictionary<Guid, List<EventData>> _movieEventDataList;

        private void Awake()
        {
            _dataImporter.MovieImportDataReady += DataImporter_MovieImportDataReady;
            _movieEventDataList = new Dictionary<Guid, List<EventData>>();
        }

        private void Start()
        {
            _movieEventProvider = new MovieEventProvider(_movieListener, _randomIntGenerator, _movieEventDataList);
            _movieEventProvider.NotificationDataUpdated += MovieEventProvider_NotificationDataUpdated;
        }

        private void DataImporter_MovieImportDataReady(object sender, MovieEventDataImportedEventArgs e)
        {
            // Cleared and refilled in place, not replaced, so the provider keeps seeing it;
            // Dictionary.Add throws if two imported entries share an ID.
            _movieEventDataList.Clear();
            for (var i = 0; i < e.MovieEventDataList.Length; i++)
            {
                var eventData = e.MovieEventDataList[i];
                _movieEventDataList.Add(eventData.ID, eventData.EventData);
            }
        }

        private void MovieEventProvider_NotificationDataUpdated(object sender, NotificationSentEventArgs e)
        {
            SendNotificationDataUpdatedEvent(e);
        }

        private void OnDestroy()
        {
            // Start may not have run, so the provider can be null here.
            if (_movieEventProvider != null)
            {
                _movieEventProvider.NotificationDataUpdated -= MovieEventProvider_NotificationDataUpdated;
            }

            if (_dataImporter != null)
            {
                _dataImporter.MovieImportDataReady -= DataImporter_MovieImportDataReady;
            }
        }
    }
}
