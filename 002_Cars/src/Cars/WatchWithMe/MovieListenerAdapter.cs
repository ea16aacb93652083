/*
 * Wraps a native audio fingerprint manager handle and turns its matches into timeline events for a
 * movie. UpdateFingerprintManager is pumped repeatedly and works in three steps. First it reads
 * any new native match and, if the score and range pass, records the matched position and the
 * system time. Then it estimates the current clip time from those two values and fires
 * TimelineEventHappened once the queued target time is reached. Finally it queues the next
 * timeline marker ahead of the estimate. Destroy frees the handle, after which the adapter cannot
 * be reused.
 */
using System;
using System.Collections.Generic;
using Cars.Microphone;
using Cars.WatchWithMe.NativeFingerPrintManager;
using Signalphire;
using Signalphire.AndroidBuddyPermissions;
using I2.Loc.SimpleJSON;
using UnityEngine;

namespace Cars.WatchWithMe
{
    class ClipTarget
    {
        public int ClipTargetTime;
        public string ClipID;
    }

    public class MovieListenerAdapter : IMovieListener, ITimelineEventService
    {
        /// <summary>
        /// Marker time to clip id, filled by SetTimelineJson; keys are unique, so two markers
        /// cannot share a time.
        /// </summary>
        private Dictionary<int, string> _timeline = new Dictionary<int, string>();

        private int _minimumScore;
        private int _minimumRange;
        private int _timeout;
        private bool _permissionGranted;
        private ClipTarget _currentClipTarget;

        public event EventHandler<TimelineEventHappenedEventArgs> TimelineEventHappened;
        public event EventHandler<EventArgs> StartedListening;
        public event EventHandler<EventArgs> MatchFound;

        private IntPtr _pAudioFingerprintManager;

        /// <summary>
        /// Position from the last accepted match, plus the system time in seconds at which it was
        /// accepted; both feed GetCurrentClipTime. _lastMatchSystemTime starts at 0, so IsTimedOut
        /// is true until the first accepted match.
        /// </summary>
        private int _lastFingerprintMatchTime;
        private double _lastMatchSystemTime;

        private INativeFingerprintManager _nativeManager;

        public int FingerprintMismatchOffset { private get; set; }
        public double FingerprintMismatchScale { private get; set; }
        public double CurrentTimeGuess
        {
            get
            {
                double result = GetCurrentClipTime();
                return result;
            }
        }

        public MovieListenerAdapter(INativeFingerprintManager nativeFingerprintManager, IMicrophoneConfigurable microphoneConfigurable, int minimumScore, int minimumRange, int timeout)
        {
            _nativeManager = nativeFingerprintManager;
            _minimumScore = minimumScore;
            _minimumRange = minimumRange;
            _timeout = timeout;

            // On Android, listening requires RECORD_AUDIO to be granted already when the adapter
            // is built; on iPhone the flag is forced true.
            var recordAudioPermission = AndroidBuddy.Instance.GetAndroidPermissionStatus("android.permission.RECORD_AUDIO");
            _permissionGranted = recordAudioPermission == StatusResponse.PERMISSION_RESPONSE_ALREADY_GRANTED;

            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                _permissionGranted = true;
            }

            _pAudioFingerprintManager = SpawnAudioFingerprintManager(microphoneConfigurable.GetMicrophoneConfiguration());
        }

        public void SetFingerprintForTime(uint timestamp, byte[] data)
        {
            uint length = (uint)data.Length;

            _nativeManager.AddKnownCodesForTimeOffsetWithBinary(_pAudioFingerprintManager, timestamp, data, length);
        }

        public void UpdateFingerprintManager()
        {
            CheckForMatch();
            CheckForEvent();
            QueueNextTimelineEvent();
        }

        private void CheckForMatch()
        {
            if (_nativeManager.HasNewMatch(_pAudioFingerprintManager))
            {
                int score, startTimeRange, endTimeRange, startRecord, endRecord;
                uint codeIndex, timestamp;
                _nativeManager.GetMatchDetails(_pAudioFingerprintManager, out score, out startTimeRange, out endTimeRange, out startRecord, out endRecord, out codeIndex, out timestamp);
                // The match position passed on is timestamp plus codeIndex; the native side is
                // told 1 for an accepted match and 0 for a rejected one.
                if (HandleFingerprintMatchReceived(score, startTimeRange, endTimeRange, startRecord, endRecord, timestamp + codeIndex))
                {
                    _nativeManager.SuccessfulMatch(_pAudioFingerprintManager, codeIndex, 1);
                    SendMatchFoundEvent();
                }
                else
                {
                    _nativeManager.SuccessfulMatch(_pAudioFingerprintManager, codeIndex, 0);
                }
            }
        }

        private void SendMatchFoundEvent()
        {
            if (MatchFound != null)
            {
                MatchFound(this, EventArgs.Empty);
            }
        }

        private void CheckForEvent()
        {
            // With no target, or after the timeout, nothing fires and any queued target stays
            // queued.
            if (_currentClipTarget == null || IsTimedOut())
            {
                return;
            }

            double eventTimeGuess = GetCurrentClipTime();
            double secondsBeforeNextEvent = _currentClipTarget.ClipTargetTime - eventTimeGuess;

            // Fires once the estimate reaches or passes the target, then clears it so
            // QueueNextTimelineEvent can pick the next marker in the same update.
            if (secondsBeforeNextEvent <= 0)
            {
                if (TimelineEventHappened != null)
                {
                    TimelineEventHappened(this, new TimelineEventHappenedEventArgs() { Id = new Guid(_currentClipTarget.ClipID) });
                }
                _currentClipTarget = null;
            }
        }

        private bool IsTimedOut()
        {
            double timeSinceLastMatch = GetSystemTime() - _lastMatchSystemTime;
            return timeSinceLastMatch > _timeout;
        }

        private IntPtr SpawnAudioFingerprintManager(IntPtr micConfiguration)
        {
            IntPtr p = _nativeManager.Make(micConfiguration);
            return p;
        }

        private bool IsValidFingerprintScore(int score, int startTime, int endTime)
        {
            // Example: with minimums 20 and 9, score 25 over range 0 to 10 passes, while score 25
            // over 0 to 8 fails.
            return score >= _minimumScore && (endTime - startTime) >= _minimumRange;
        }

        public bool HandleFingerprintMatchReceived(int score, int startTimeRange, int endTimeRange, int startRecord, int endRecord, uint timestamp)
        {
            if (!IsValidFingerprintScore(score, startTimeRange, endTimeRange))
            {
                return false;
            }
            _lastMatchSystemTime = GetSystemTime();

            //overshot the fingerprint because finger print recognition is slow. 30 is a magic number here
            int videoMovementOffset = ((int)(timestamp) + endTimeRange + 30 - endRecord);

            // Example: timestamp 100, endTimeRange 10 and endRecord 40 give 100 + 10 + 30 - 40 =
            // 100.
            _lastFingerprintMatchTime = videoMovementOffset;

            return true;
        }

        private void SendStartedListeningEvent()
        {
            if (StartedListening != null)
            {
                StartedListening(this, EventArgs.Empty);
            }
        }

        private void QueueNextTimelineEvent()
        {
            // Keys are copied and sorted on each call, so markers are scanned in ascending time
            // whatever order the JSON listed them in.
            List<int> timelineKeyList = new List<int>(_timeline.Keys);
            timelineKeyList.Sort();

            double currentTime = GetCurrentClipTime();

            foreach (int timeMarker in timelineKeyList)
            {
                // Only markers strictly after the estimate are candidates. Example: markers 10 and
                // 50 with an estimate of 20 skip 10 and consider 50.
                if (currentTime >= timeMarker)
                {
                    continue;
                }

                string clipID = _timeline[timeMarker];

                if (_currentClipTarget != null && _currentClipTarget.ClipID == clipID)
                {
                    return;
                }

                // A different target is kept while its time is within the timeout of the estimate;
                // otherwise it is replaced by the first upcoming marker.
                if (_currentClipTarget != null && Math.Abs(_currentClipTarget.ClipTargetTime - currentTime) < _timeout)
                {
                    return;
                }

                _currentClipTarget = new ClipTarget() { ClipID = clipID, ClipTargetTime = timeMarker };
                break;
            }
        }

        private double GetSystemTime()
        {
            TimeSpan frameworkTime = DateTime.Now.Subtract(new DateTime(0));
            double result = frameworkTime.TotalSeconds;
            return result;
        }

        private double GetCurrentClipTime()
        {
            double theoryTimeSinceLastReceivedFingerprint = GetSystemTime() - _lastMatchSystemTime;
            // Example: scale 1, offset 0, a last match at 100 and 5 seconds since gives 105. The
            // scale defaults to 0, so until it is set the result is just the offset.
            double calculatedTime = ((FingerprintMismatchScale * (_lastFingerprintMatchTime + theoryTimeSinceLastReceivedFingerprint)) + FingerprintMismatchOffset);

            return calculatedTime;
        }

        public void SetTimelineJson(string json)
        {
            JSONArray root = JSON.Parse(json).AsArray;

            if (root == null)
            {
                return;
            }

            // Entries add to any already loaded. Dictionary.Add throws on a repeated timestamp,
            // and the id node is stored as its string value.
            foreach (JSONNode timeMarker in root)
            {
                int time = timeMarker["timestamp"].AsInt;
                JSONNode id = timeMarker["id"];
                _timeline.Add(time, id);
            }
        }

        public void StartListening()
        {
            // Without permission this does nothing and StartedListening is not raised.
            if (_permissionGranted)
            {
                _nativeManager.Start(_pAudioFingerprintManager);
                SendStartedListeningEvent();
            }
        }

        public void StopListening()
        {
            _nativeManager.Stop(_pAudioFingerprintManager);
        }

        /// <summary>
        /// Stops and then frees the native handle; the adapter must not be used afterwards, since
        /// every native call still passes that handle.
        /// </summary>
        public void Destroy()
        {
            StopListening();

            _nativeManager.Free(_pAudioFingerprintManager);
        }
    }
}
