/*
 * Passes a movie data provider's timeline and fingerprints to a movie listener as they arrive, and
 * starts the listener once the timeline and the final fingerprint of the current load are both in.
 * Awake subscribes to three provider events. The started-load event resets two readiness flags.
 * Each loaded event sets one flag and calls the shared readiness check. OnDestroy unsubscribes.
 */
namespace Cars.WatchWithMe
{
    using System;
    using UnityEngine;
    using ModulePresentationV2.UX;
    using Attributes;

    public class StartMovieListenerOnDataReadyBehaviour : MonoBehaviour
    {

        [SerializeField]
        [Require]
        private MovieListenerBehaviour _movieListener;

        [SerializeField]
        [Require]
        private MovieDataProviderBehaviour _movieDataProvider;

        [SerializeField]
        private PermissionDeniedPopupBehaviour _permissionDeniedPopup;

        /// <summary>
        /// Both flags are cleared at the start of every load, so data from an earlier load cannot
        /// count toward the current one.
        /// </summary>
        private bool _timelineLoaded = false;
        private bool _fingerprintsLoaded = false;

        private void Awake()
        {

            _movieDataProvider.StartedDataLoad += MovieDataProvider_StartedDataLoad;
            _movieDataProvider.TimelineLoaded += MovieDataProvider_TimelineLoaded;
            _movieDataProvider.FingerPrintLoaded += MovieDataProvider_FingerPrintLoaded;

        }

        void MovieDataProvider_StartedDataLoad(object sender, EventArgs e)
        {

            _timelineLoaded = false;
            _fingerprintsLoaded = false;

        }

        void MovieDataProvider_TimelineLoaded(object sender, MovieTimelineLoaded e)
        {

            _movieListener.SetTimelineJson(e.Data);
            _timelineLoaded = true;
            StartIfAllLoaded();
        }

        void MovieDataProvider_FingerPrintLoaded(object sender, MovieFingerPrintLoaded e)
        {

            _movieListener.SetFingerprintForTime(e.Timestamp, e.Data);
            // Every fingerprint is passed on, but only one marked final sets the flag, and a later
            // non-final one clears it again.
            _fingerprintsLoaded = e.IsFinalFingerprint;
            StartIfAllLoaded();
        }

        private void StartIfAllLoaded()
        {

            if (_timelineLoaded && _fingerprintsLoaded)
            {
                // Offset and scale are read from the provider at the moment of starting, so the
                // listener gets the values that are current then.
                _movieListener.FingerprintMismatchOffset = _movieDataProvider.FingerprintMismatchOffset;
                _movieListener.FingerprintMismatchScale = _movieDataProvider.FingerprintMismatchScale;
                _movieListener.StartListening();
            }

        }

        void OnDestroy()
        {

            if (_movieDataProvider != null)
            {
                _movieDataProvider.StartedDataLoad -= MovieDataProvider_StartedDataLoad;
                _movieDataProvider.TimelineLoaded -= MovieDataProvider_TimelineLoaded;
                _movieDataProvider.FingerPrintLoaded -= MovieDataProvider_FingerPrintLoaded;
            }

        }

    }
}
