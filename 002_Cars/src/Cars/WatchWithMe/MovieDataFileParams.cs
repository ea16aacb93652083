/*
 * Builds URL-style paths to a movie's data files under Unity's streaming assets folder. The files
 * are a timeline JSON, an event-data JSON, and one binary fingerprint file per timestamp. Settings
 * are serialized fields, so they can be set in the inspector, through the constructor or through
 * the properties. The timeline and event files may use an alternate folder and base name.
 * Fingerprint files always use the base path and base name. Every path goes through GetFullPath,
 * which rejects backslashes and adds the right file scheme for the platform.
 */
using System;
using System.IO;
using UnityEngine;

namespace Cars.WatchWithMe
{
    [Serializable]
    public class MovieDataFileParams
    {
        [SerializeField]
        string _basePath;

        [SerializeField]
        string _baseFilename;

        [SerializeField]
        uint _timestampIntervalSeconds;

        [SerializeField]
        int _fingerprintMismatchOffset;

        /// <summary>
        /// Defaults to 1.0 and has no public setter, so it can only be changed through
        /// serialization.
        /// </summary>
        [SerializeField]
        double _fingerprintMismatchScale = 1.0;

        [SerializeField]
        uint _fingerprintFileCount;

        /// <summary>
        /// When true, the timeline and event files come from the alternate folder; fingerprint
        /// files are unaffected.
        /// </summary>
        [SerializeField]
        bool _useAlternatePathForNonFingerprints;

        [SerializeField]
        string _alternatePathForNonFingerprints;

        [SerializeField]
        bool _useAlternateBaseNameForNonFingerprints;

        [SerializeField]
        string _alternateBaseNameForNonFingerprints;

        public const string TimelineNameSegment = "TimeLineData";
        public const string EventDataNameSegment = "EventData";
        const string JsonExtension = ".json";
        const string BinaryExtension = ".bytes";

        public MovieDataFileParams()
        {
        }

        public MovieDataFileParams(string basePath, string baseFilename)
        {
            _basePath = basePath;
            _baseFilename = baseFilename;
        }

        public string BasePath { get { return _basePath; } set { _basePath = value; } }
        public uint TimestampIntervalSeconds { get { return _timestampIntervalSeconds; } set { _timestampIntervalSeconds = value; } }
        public int FingerprintMismatchOffset { get { return _fingerprintMismatchOffset; } set { _fingerprintMismatchOffset = value; } }
        public double FingerprintMismatchScale { get { return _fingerprintMismatchScale; } }
        public uint FingerprintFileCount { get { return _fingerprintFileCount; } set { _fingerprintFileCount = value; } }

        /// <summary>
        /// Picks the folder used only by the timeline and event-data paths.
        /// </summary>
        string NonFingerprintPath { get { return _useAlternatePathForNonFingerprints ? _alternatePathForNonFingerprints : _basePath; } }
        string NonFingerprintBaseName { get { return _useAlternateBaseNameForNonFingerprints ? _alternateBaseNameForNonFingerprints : _baseFilename; } }

        public string GetTimelineFilePath()
        {
            return GetFilePath(NonFingerprintPath, NonFingerprintBaseName, TimelineNameSegment, JsonExtension);
        }

        public string GetEventDataFilePath()
        {
            return GetFilePath(NonFingerprintPath, NonFingerprintBaseName, EventDataNameSegment, JsonExtension);
        }

        /// <summary>
        /// The timestamp becomes the name segment. For example, with base name "cars" and timestamp
        /// 30 the file name is "cars_30.bytes".
        /// </summary>
        public string GetFingerprintFilePath(int timestamp)
        {
            return GetFilePath(_basePath, _baseFilename, timestamp.ToString(), BinaryExtension);
        }

        private string GetFilePath(string relativePath, string baseName, string nameTypeSegment, string extension)
        {
            var fullPath = GetFullPath(relativePath);

            // For example, base name "cars" with the timeline segment gives
            // "cars_TimeLineData.json".
            var filename = string.Format("{0}_{1}{2}", baseName, nameTypeSegment, extension);
            var path = Path.Combine(fullPath, filename);

            return path;
        }

        private string GetFullPath(string relativePath)
        {
            // A null path or one containing a backslash throws InvalidPathException; paths must
            // use forward slashes and be relative.
            if (relativePath == null || relativePath.Contains("\\"))
            {
                throw new InvalidPathException();
            }

            var path = Path.Combine(Application.streamingAssetsPath, relativePath);

            // On Android the streaming assets path already carries its own scheme, so it is
            // returned unchanged. Windows drive paths need three slashes to form a valid file URL,
            // while other platforms' absolute paths start with "/" and need two.
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    return path;
                case RuntimePlatform.WindowsPlayer:
                    return "file:///" + path;
                default:
                    return "file://" + path;
            }
        }

        public class InvalidPathException : Exception
        {
            public InvalidPathException() : base("The path must use '/' and be relative to Application.streamingAssets") { }
        }
    }
}
