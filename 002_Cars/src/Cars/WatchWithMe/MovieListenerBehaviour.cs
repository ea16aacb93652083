/*
 * Scene singleton that owns a MovieListenerAdapter, picks the native fingerprint backend for the
 * running platform, and re-raises the adapter's events with itself as sender. Awake builds the
 * backend and the adapter, and Update pumps the adapter every frame. StopListening and Destroy
 * free the adapter and set the field to null. After that, Update does nothing, and the forwarding
 * methods and property setters need CreateListenerAdapter to run again first. Starting to listen
 * routes audio to the iPhone speaker, and stopping restores the speaker defaults.
 */
using System;
using Cars.Microphone;
using Cars.WatchWithMe.NativeFingerPrintManager;
using UnityEngine;
using SoundEffects;

namespace Cars.WatchWithMe
{
    public class MovieListenerBehaviour : SingletonBehaviour<MovieListenerBehaviour>, IMovieListener, ITimelineEventService
    {
        /// <summary>
        /// Thresholds passed to each new adapter: minimum match score, minimum matched range, and
        /// the timeout in seconds since the last accepted match.
        /// </summary>
        [SerializeField]
        private int _minimumScore = 20;
        [SerializeField]
        private int _minimumRange = 9;
        [SerializeField]
        private int _absentFingerprintTimeout = 300;

        [SerializeField]
        private MicrophoneConfigurableContainerBehaviour _microphoneConfigurable;
        [SerializeField]
        private ForceIphoneSpeakerBehaviour _forceSpeaker;

        private INativeFingerprintManager _nativeFingerprintManager;

        /// <summary>
        /// Setters forward to the current adapter. A new adapter from CreateListenerAdapter does
        /// not inherit these values, nor the timeline or fingerprints.
        /// </summary>
        public int FingerprintMismatchOffset { set { _movieListenerAdapter.FingerprintMismatchOffset = value; } }
        public double FingerprintMismatchScale { set { _movieListenerAdapter.FingerprintMismatchScale = value; } }
        public double CurrentTimeGuess { get { return _movieListenerAdapter.CurrentTimeGuess; } }

        public event EventHandler<EventArgs> StartedListening;
        public event EventHandler<TimelineEventHappenedEventArgs> TimelineEventHappened;
        public event EventHandler<EventArgs> MatchFound;

        /// <summary>
        /// iPhone and Android get their native backends; every other platform, including the
        /// editor, gets EditorFingerprintManager.
        /// </summary>
        private INativeFingerprintManager GetManagerForPlatform()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.IPhonePlayer:
                    return new iOSNativeFingerprintManager();

                case RuntimePlatform.Android:
                    return new AndroidFingerprintManager();

                default:
                    return new EditorFingerprintManager();
            }
        }

        private IMovieListener _movieListenerAdapter;

        private void Awake()
        {
            _nativeFingerprintManager = GetManagerForPlatform();
            CreateListenerAdapter();
        }

        public void CreateListenerAdapter()
        {
            // An existing adapter is fully torn down first: its events are unhooked, its native
            // handle is freed and speaker defaults are restored.
            if (_movieListenerAdapter != null)
            {
                Destroy();
            }

            _movieListenerAdapter = new MovieListenerAdapter(_nativeFingerprintManager, _microphoneConfigurable, _minimumScore,
                    _minimumRange, _absentFingerprintTimeout);
            _movieListenerAdapter.StartedListening += MovieListenerAdapter_StartedListening;
            _movieListenerAdapter.TimelineEventHappened += MovieListenerAdapter_TimelineEventHappened;
            _movieListenerAdapter.MatchFound += MovieListenerAdapter_MatchFound;
        }

        private void Update()
        {
            UpdateFingerprintManager();
        }

        public void UpdateFingerprintManager()
        {
            // Null after StopListening or Destroy, so updates then do nothing.
            if (_movieListenerAdapter != null)
            {
                _movieListenerAdapter.UpdateFingerprintManager();
            }
        }

        public void SetFingerprintForTime(uint timestamp, byte[] data)
        {
            _movieListenerAdapter.SetFingerprintForTime(timestamp, data);
        }

        private void MovieListenerAdapter_StartedListening(object sender, EventArgs e)
        {
            StartedListening.Raise(this, e);
        }

        // Used for Debugging
        public void SendMockEvent(string fakeID)
        {
            // new Guid throws FormatException when fakeID is not a valid Guid string.
            TimelineEventHappened.Raise(this, new TimelineEventHappenedEventArgs() { Id = new Guid(fakeID) });
        }

        // Used for Debugging
        public void SendMockStartedListeningEvent()
        {
            StartedListening.Raise(this, new EventArgs());
        }

        private void MovieListenerAdapter_TimelineEventHappened(object sender, TimelineEventHappenedEventArgs e)
        {
            TimelineEventHappened.Raise(this, e);
        }

        private void MovieListenerAdapter_MatchFound(object sender, EventArgs e)
        {
            MatchFound.Raise(this, e);
        }

        public void SetTimelineJson(string json)
        {
            _movieListenerAdapter.SetTimelineJson(json);
        }

        public void StartListening()
        {
            // The speaker is forced even when the adapter then declines to start for lack of
            // permission.
            _forceSpeaker.ForceToSpeaker();
            _movieListenerAdapter.StartListening();
        }

        public void StopListening()
        {
            // The field is cleared after the adapter is freed, so CreateListenerAdapter must run
            // before listening again.
            if (_movieListenerAdapter != null)
            {
                UnregisterListener();
                _movieListenerAdapter.StopListening();
                _movieListenerAdapter.Destroy();
                _movieListenerAdapter = null;
            }

            // Runs even when no adapter exists.
            _forceSpeaker.RestoreSpeakerDefaults();
        }

        public void Destroy()
        {
            // Events are unhooked before the adapter is freed and dropped.
            UnregisterListener();

            if (_movieListenerAdapter != null)
            {
                _movieListenerAdapter.StopListening();
                _movieListenerAdapter.Destroy();
                _movieListenerAdapter = null;
            }


            // Checked for null here, unlike in StartListening and StopListening.
            if (_forceSpeaker != null)
            {
                _forceSpeaker.RestoreSpeakerDefaults();
            }
        }

        protected override void OnDestroy()
        {
            Destroy();
            UnregisterListener();

            base.OnDestroy();
        }

        private void UnregisterListener()
        {
            if (_movieListenerAdapter != null)
            {
                _movieListenerAdapter.TimelineEventHappened -= MovieListenerAdapter_TimelineEventHappened;
                _movieListenerAdapter.StartedListening -= MovieListenerAdapter_StartedListening;
                _movieListenerAdapter.MatchFound -= MovieListenerAdapter_MatchFound;
            }
        }
    }
}
