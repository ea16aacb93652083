/*
 * Lets the user pick one of three movie toggles and starts a movie listener for the chosen one. A
 * toggle change goes to StartMovieForSelector, which sets the loading flag, records the selection,
 * disables the other toggles and calls StartMovie. StartMovie unhooks any previous starter,
 * creates a new listener adapter, gives the animation event provider the starter's manifest key,
 * subscribes to the starter's data provider events and asks the starter to load its data. The
 * timeline and fingerprint events feed data into the listener. Once both are complete,
 * StartIfAllLoaded begins listening, clears the loading flag and re-enables every toggle.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Cars.WatchWithMe
{
    public class MovieSelectionBehaviour : MonoBehaviour
    {
        [SerializeField]
        private MovieStarterSelection _carsOne;

        [SerializeField]
        private MovieStarterSelection _carsTwo;

        [SerializeField]
        private MovieStarterSelection _carsThree;

        [SerializeField]
        [Attributes.Require]
        private MovieListenerBehaviour _movieListener;

        [SerializeField]
        private LMQToyAnimationEventProviderBehaviour _animationEventProvider;

        /// <summary>
        /// Starter whose data provider events are currently subscribed. It stays null until the
        /// first StartMovie, which is how StartMovie tells a first start from a switch.
        /// </summary>
        private StartMovieListenerBehaviour _activeMovieStarter;
        /// <summary>
        /// Set by StartMovieForSelector before StartMovie reads ListenerStarter from it, so
        /// StartMovie needs it to be non-null.
        /// </summary>
        private MovieStarterSelection _activeMovieStarterSelection;
        /// <summary>
        /// Set to true by the timeline event and reset on each new load; this flag and the
        /// fingerprint flag below both gate StartIfAllLoaded.
        /// </summary>
        private bool _timelineLoaded = false;
        /// <summary>
        /// True only after the fingerprint event flagged as final has arrived.
        /// </summary>
        private bool _fingerprintsLoaded = false;
        /// <summary>
        /// True from the moment a selection is accepted until listening starts; while it is set,
        /// StartMovieForSelector ignores toggle changes.
        /// </summary>
        private bool _movieListenerLoading = false;

        void Awake()
        {
            // Runs in Awake, so all three selections and their Toggle fields must be assigned by
            // then, or this throws.
            RegisterMovieStarterButtons();
        }

        public void StartMovie()
        {
            // On a switch, the old provider's handlers are removed first so its late events cannot
            // reach the new listener. The old listener is then destroyed before a new adapter is
            // made.
            if (_activeMovieStarter != null)
            {
                UnregisterActiveMovieStarter();
                _movieListener.Destroy();
            }

            // The adapter is created before LoadData so the event handlers below have a target to
            // write timeline and fingerprint data into.
            _movieListener.CreateListenerAdapter();
            _activeMovieStarter = _activeMovieStarterSelection.ListenerStarter;

            // Set up animation event provider with movie animation manifest key
            _animationEventProvider.SetAnimationManifestKey(_activeMovieStarter.AnimationManifestKey);

            // Handlers are attached before LoadData, so any event the provider raises during that
            // call still arrives.
            _activeMovieStarter.DataProvider.StartedDataLoad += _activeMovieStarter_StartedDataLoad;
            _activeMovieStarter.DataProvider.TimelineLoaded += _activeMovieStarter_TimelineLoaded;
            _activeMovieStarter.DataProvider.FingerPrintLoaded += _activeMovieStarter_FingerPrintLoaded;

            _activeMovieStarter.LoadData();
        }

        private void _activeMovieStarter_StartedDataLoad(object sender, EventArgs e)
        {
            // Clears both flags at the start of each load, so flags left over from a previous
            // movie cannot trigger an early start.
            _timelineLoaded = false;
            _fingerprintsLoaded = false;
        }

        private void _activeMovieStarter_TimelineLoaded(object sender, MovieTimelineLoaded e)
        {
            _movieListener.SetTimelineJson(e.Data);
            _timelineLoaded = true;

            StartIfAllLoaded();
        }

        private void _activeMovieStarter_FingerPrintLoaded(object sender, MovieFingerPrintLoaded e)
        {
            _movieListener.SetFingerprintForTime(e.Timestamp, e.Data);
            // Each non-final fingerprint sets the flag to false, so only the last chunk in the
            // stream can let listening begin.
            _fingerprintsLoaded = e.IsFinalFingerprint;

            StartIfAllLoaded();
        }

        private void StartIfAllLoaded()
        {
            // Both handlers call this method, so the timeline and the final fingerprint can arrive
            // in either order. Example: fingerprints at 0 s and 10 s (final) followed by the
            // timeline means the start happens on the timeline event.
            if (_timelineLoaded && _fingerprintsLoaded)
            {
                // The mismatch settings are copied from the provider before StartListening, so the
                // listener begins with this movie's values.
                _movieListener.FingerprintMismatchOffset = _activeMovieStarter.DataProvider.FingerprintMismatchOffset;
                _movieListener.FingerprintMismatchScale = _activeMovieStarter.DataProvider.FingerprintMismatchScale;

                _movieListener.StartListening();
                _movieListenerLoading = false;

                ActivateToggles();
            }
        }

        /// <summary>
        /// Locks every toggle except the active one so the user cannot switch movies while data is
        /// loading.
        /// </summary>
        private void DeactiveNonToggled()
        {
            if (_activeMovieStarterSelection != _carsOne)
            {
                _carsOne.Toggle.interactable = false;
            }

            if (_activeMovieStarterSelection != _carsTwo)
            {
                _carsTwo.Toggle.interactable = false;
            }

            if (_activeMovieStarterSelection != _carsThree)
            {
                _carsThree.Toggle.interactable = false;
            }
        }

        private void ActivateToggles()
        {
            _carsOne.Toggle.interactable = true;
            _carsTwo.Toggle.interactable = true;
            _carsThree.Toggle.interactable = true;
        }

        private void StartMovieForSelector(MovieStarterSelection selector)
        {
            // The bool from the toggle is not used, so any value change on a toggle other than the
            // active one starts that movie, while changes on the active one are ignored.
            if (!_movieListenerLoading)
            {
                if (_activeMovieStarterSelection != selector)
                {
                    _movieListenerLoading = true;
                    _activeMovieStarterSelection = selector;

                    DeactiveNonToggled();
                    StartMovie();
                }
            }
        }

        private void Handle_CarsOneToggled(bool arg0)
        {
            StartMovieForSelector(_carsOne);
        }

        private void Handle_CarsTwoToggled(bool arg0)
        {
            StartMovieForSelector(_carsTwo);
        }

        private void Handle_CarsThreeToggled(bool arg0)
        {
            StartMovieForSelector(_carsThree);
        }

        private void RegisterMovieStarterButtons()
        {
            _carsOne.Toggle.onValueChanged.AddListener(Handle_CarsOneToggled);
            _carsTwo.Toggle.onValueChanged.AddListener(Handle_CarsTwoToggled);
            _carsThree.Toggle.onValueChanged.AddListener(Handle_CarsThreeToggled);
        }

        private void UnregisterMovieStarterButtons()
        {
            // Null checks let OnDestroy run when a selection or toggle is unassigned or already
            // destroyed; Unity's == null is true for destroyed objects.
            if (_carsOne != null && _carsOne.Toggle != null)
            {
                _carsOne.Toggle.onValueChanged.RemoveListener(Handle_CarsOneToggled);
            }
            
            if (_carsTwo != null && _carsTwo.Toggle != null)
            {
                _carsTwo.Toggle.onValueChanged.RemoveListener(Handle_CarsTwoToggled);
            }

            if (_carsThree != null && _carsThree.Toggle != null)
            {
                _carsThree.Toggle.onValueChanged.RemoveListener(Handle_CarsThreeToggled);
            }
        }

        /// <summary>
        /// Only detaches the handlers; StartMovie replaces _activeMovieStarter right after calling
        /// this.
        /// </summary>
        private void UnregisterActiveMovieStarter()
        {
            if (_activeMovieStarter != null && _activeMovieStarter.DataProvider != null)
            {
                _activeMovieStarter.DataProvider.StartedDataLoad -= _activeMovieStarter_StartedDataLoad;
                _activeMovieStarter.DataProvider.TimelineLoaded -= _activeMovieStarter_TimelineLoaded;
                _activeMovieStarter.DataProvider.FingerPrintLoaded -= _activeMovieStarter_FingerPrintLoaded;
            }

        }

        /// <summary>
        /// Detaches from the active provider and the three toggles so no callback reaches this
        /// object after it is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            if (_activeMovieStarter != null && _activeMovieStarter.DataProvider != null)
            {
                _activeMovieStarter.DataProvider.StartedDataLoad -= _activeMovieStarter_StartedDataLoad;
                _activeMovieStarter.DataProvider.TimelineLoaded -= _activeMovieStarter_TimelineLoaded;
                _activeMovieStarter.DataProvider.FingerPrintLoaded -= _activeMovieStarter_FingerPrintLoaded;
            }

            UnregisterMovieStarterButtons();
        }
    }

    /// <summary>
    /// Pairs a UI toggle with the starter it launches; it is serializable so both can be set in the
    /// inspector.
    /// </summary>
    [Serializable]
    class MovieStarterSelection
    {
        [SerializeField]
        public Toggle Toggle;

        [SerializeField]
        public StartMovieListenerBehaviour ListenerStarter;
    }
}
