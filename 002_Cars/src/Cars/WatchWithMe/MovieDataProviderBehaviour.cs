/*
 * Loads a movie's data files with Unity's WWW class and announces each one as an event. ReadData
 * stores the file settings, raises StartedDataLoad and starts three coroutines at once: timeline,
 * event data and fingerprints. The timeline and event-data events fire in whatever order their
 * downloads finish. Fingerprint files load one after another in timestamp order, each raising
 * FingerPrintLoaded. A file that fails to load is logged and raises no event.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Cars.WatchWithMe
{
    public class MovieDataProviderBehaviour : MonoBehaviour
    {
        public event EventHandler<EventArgs> StartedDataLoad;
        public event EventHandler<MovieTimelineLoaded> TimelineLoaded;
        public event EventHandler<MovieEventDataLoaded> EventDataLoaded;
        public event EventHandler<MovieFingerPrintLoaded> FingerPrintLoaded;

        /// <summary>
        /// Set only by ReadData; the two properties below read through it.
        /// </summary>
        [NonSerialized]
        MovieDataFileParams _fileParams;

        public int FingerprintMismatchOffset { get { return _fileParams.FingerprintMismatchOffset; } }
        public double FingerprintMismatchScale { get { return _fileParams.FingerprintMismatchScale; } }

        public void ReadData(MovieDataFileParams fileParams)
        {
            _fileParams = fileParams;
            // Raised before any coroutine starts, so listeners can reset their state before data
            // events arrive.
            StartedDataLoad.Raise(this);
            StartCoroutine(ReadTimeline());
            StartCoroutine(ReadEventData());
            StartCoroutine(ReadAllFingerprints());
        }

        IEnumerator ReadTimeline()
        {
            var filepath = _fileParams.GetTimelineFilePath();
            var www = new WWW(filepath);
            // Yielding the WWW suspends the coroutine until the download completes or fails.
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogError(string.Format("Failed to read timeline at {0} with error:\n{1}", filepath, www.error));
                yield break;
            }

            TimelineLoaded.Raise(this, new MovieTimelineLoaded(www.text));
        }

        IEnumerator ReadEventData()
        {
            var filepath = _fileParams.GetEventDataFilePath();
            var www = new WWW(filepath);
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogError(string.Format("Failed to read event data at {0} with error:\n{1}", filepath, www.error));
                yield break;
            }

            EventDataLoaded.Raise(this, new MovieEventDataLoaded(www.text));
        }

        IEnumerator ReadAllFingerprints()
        {
            // With a file count of zero the loop does not run and no fingerprint event is raised.
            for (uint i = 0; i < _fileParams.FingerprintFileCount; i++)
            {
                // Timestamps step by the interval. For example, with an interval of 10, index 3
                // gives 30.
                var currentTimestamp = i * _fileParams.TimestampIntervalSeconds;
                // Only the last index gives true; with a count of 4, index 3 is final. The
                // unsigned subtraction is reached only when the count is at least one.
                var isFinal = i >= _fileParams.FingerprintFileCount - 1;
                // Waiting on the nested coroutine makes fingerprint loads strictly sequential. If
                // the last file fails, no event is flagged final.
                yield return StartCoroutine(ReadFingerprint(currentTimestamp, isFinal));
            }
        }

        IEnumerator ReadFingerprint(uint timestamp, bool isFinal)
        {
            var filepath = _fileParams.GetFingerprintFilePath((int)timestamp);
            var www = new WWW(filepath);
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogError(string.Format("Failed to read fingerprint at {0} with error:\n{1}", filepath, www.error));
                yield break;
            }

            // Passes the raw downloaded bytes together with the timestamp they were requested for.
            FingerPrintLoaded.Raise(this, new MovieFingerPrintLoaded(timestamp, www.bytes, isFinal));
        }
    }

    [Serializable]
    public sealed class MovieTimelineLoaded : EventArgs
    {
        public MovieTimelineLoaded(string data)
        {
            Data = data;
        }

        public string Data { get; private set; }
    }

    [Serializable]
    public sealed class MovieEventDataLoaded : EventArgs
    {
        public MovieEventDataLoaded(string data)
        {
            Data = data;
        }

        public string Data { get; private set; }
    }

    /// <summary>
    /// Carries one fingerprint file's bytes, its timestamp, and whether it is the last in the
    /// sequence.
    /// </summary>
    [Serializable]
    public sealed class MovieFingerPrintLoaded : EventArgs
    {
        public MovieFingerPrintLoaded(uint timestamp, byte[] data, bool isFinal)
        {
            Timestamp = timestamp;
            Data = data;
            IsFinalFingerprint = isFinal;
        }

        public uint Timestamp { get; private set; }
        public byte[] Data { get; private set; }
        public bool IsFinalFingerprint { get; private set; }
    }
}
