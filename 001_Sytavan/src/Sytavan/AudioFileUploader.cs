/*
 * Uploads a list of audio .bin files to a toy one after another, using a native uploader that is
 * created and destroyed with command sistrs. UploadManifestPatch subscribes to
 * NativeBridge.ReceivedSistr, creates the uploader, parses a CSV manifest into path and sector
 * entries, and sends the first entry. After that, replies tagged with this uploader's id drive the
 * upload. "auprog" raises progress scaled over all entries, "audone" sends the next entry or
 * finishes, and "aufail" fails the whole upload. Completion and failure share one teardown that
 * clears the busy flag, unsubscribes and destroys the uploader, so the same instance can start
 * another upload afterwards.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Sytavan.Bridge;
using Sytavan.Debug;

namespace Sytavan
{
    [System.Serializable]
    public sealed class AudioUploadProgressEventArgs : System.EventArgs
    {
        /// <summary>
        /// Progress over the whole manifest, not over one file. UploadProgress computes it as the
        /// finished entries plus the current file's reported progress, divided by the entry count.
        /// </summary>
        public float Progress { get; private set; }

        public AudioUploadProgressEventArgs(float progress)
        {
            Progress = progress;
        }
    }

    [System.Serializable]
    public sealed class AudioUploadErrorEventArgs : System.EventArgs
    {
        public ForceBandAudioUploader.ErrorCode ErrorCode { get; private set; }

        /// <summary>
        /// The "code" value taken from an "aufail" reply. It is 0 when the failure is raised on
        /// this side, such as a bad manifest or a failed uploader creation.
        /// </summary>
        public int InternalErrorCode { get; private set; }

        public AudioUploadErrorEventArgs(ForceBandAudioUploader.ErrorCode errorCode, int internalErrorCode)
        {
            ErrorCode = errorCode;
            InternalErrorCode = internalErrorCode;
        }
    }

    public class ForceBandAudioUploader
    {
        public enum ErrorCode
        {
            CreateAudioUploaderFailed,
            InternalError,
            ManifestFormatError
        };

        public event System.EventHandler<AudioUploadProgressEventArgs> AudioUploadProgress;
        public event System.EventHandler<AudioUploadErrorEventArgs> AudioUploadError;
        public event System.EventHandler<System.EventArgs> AudioUploadComplete;

        /// <summary>
        /// One manifest row: the full path of the .bin file to send and the sector the toy should
        /// write it to.
        /// </summary>
        class ManifestEntry
        {
            public string Path { get; private set; }
            public ushort DestinationSector { get; private set; }

            public ManifestEntry(string path, ushort destinationSector)
            {
                Path = path;
                DestinationSector = destinationSector;
            }
        }

        /// <summary>
        /// Header cells must match these strings exactly, including case and the space, or
        /// ParseManifest cannot find its two columns.
        /// </summary>
        private const string ManifestHeaderFilename = "Filename";
        private const string ManifestHeaderDestinationSector = "Starting Sector";

        private ForceBandToy _fb;

        /// <summary>
        /// Id returned by the toy when the uploader is created. A value of 0 or below means no
        /// uploader is held, and DestroyUploader relies on that to skip its command.
        /// </summary>
        private int _audioUploaderId = 0;
        /// <summary>
        /// Set for the span of one upload and cleared only in UploadComplete or UploadFail, so a
        /// second UploadManifestPatch call in between is refused.
        /// </summary>
        private bool _busy = false;

        // Path to .bin and sector
        private IList<ManifestEntry> _entries;
        /// <summary>
        /// Index into _entries of the file now being sent. It also counts the files already
        /// finished, which is how UploadProgress uses it.
        /// </summary>
        private int _entryIndex = 0;

        public ForceBandAudioUploader(ForceBandToy fb)
        {
            _fb = fb;
        }

        public void UploadManifestPatch(string manifestPath, string binFolderPath)
        {
            if (_busy)
            {
                DLog.Error("Can't start audio upload process, this uploader is busy.");
                return;
            }
            _busy = true;

            // Subscribing before the uploader exists keeps subscribe and unsubscribe paired,
            // because every exit after this point goes through UploadComplete or UploadFail and
            // both unsubscribe.
            NativeBridge.ReceivedSistr += NativeBridge_ReceivedSistr;
            // If creation fails, UploadFail runs inside this call and the method stops here.
            CreateUploader();
            if (_audioUploaderId <= 0)
            {
                return;
            }

            // Read errors and parse errors both land here. For example, a non-numeric sector cell
            // makes int.Parse throw inside ParseManifest, and that is reported as
            // ManifestFormatError.
            try
            {
                string manifestText = File.ReadAllText(manifestPath);
                _entries = ParseManifest(manifestText, binFolderPath);
            }
            catch (System.Exception ex)
            {
                DLog.Error("Could not read audio manifest: " + ex.Message);
                UploadFail(ErrorCode.ManifestFormatError);
                return;
            }
            if (_entries == null)
            {
                UploadFail(ErrorCode.ManifestFormatError);
                return;
            }

            // Entries go out one at a time. The next one is sent only when the toy answers
            // "audone" for the current one.
            _entryIndex = 0;
            SendEntry();
        }

        private static IList<ManifestEntry> ParseManifest(string manifestText, string binFolderPath)
        {
            // CRLF line endings are turned into '\n' before splitting, so no '\r' stays at the end
            // of the last cell on each line.
            string[] manifestEntryStrings = manifestText.Replace("\r\n", "\n").Split('\n');
            int filenameColumn = -1;
            int startingSectorColumn = -1;

            if (manifestEntryStrings.Length < 1)
            {
                DLog.Error("Provided manifest has no title line.");
                return null;
            }

            // The first line names the columns. Their order is free, so the two indices are looked
            // up by title rather than fixed.
            string titleLineString = manifestEntryStrings[0];
            string[] titles = titleLineString.Split(',');
            for (int i = 0; i < titles.Length; ++i)
            {
                var title = titles[i];

                if (title == ManifestHeaderFilename)
                {
                    filenameColumn = i;
                }
                else if (title == ManifestHeaderDestinationSector)
                {
                    startingSectorColumn = i;
                }
            }

            if (filenameColumn == -1 || startingSectorColumn == -1)
            {
                DLog.Error("Could not find the filename or destination sector indices from the title line");
                return null;
            }

            List<ManifestEntry> entries = new List<ManifestEntry>();
            for (int i = 1; i < manifestEntryStrings.Length; ++i)
            {
                string entryString = manifestEntryStrings[i];
                string[] entryCells = entryString.Split(',');
                // A row is used only when it has as many cells as the header. A blank line, such
                // as the one a trailing newline leaves at the end, splits into one cell and is
                // skipped with a warning whenever the header has more than one column.
                if (entryCells.Length != titles.Length)
                {
                    DLog.Warn("Manifest line is not formatted to the title line, skipping: " + entryString);
                    continue;
                }

                string fileName = entryCells[filenameColumn];
                int destinationSector = int.Parse(entryCells[startingSectorColumn]);
                // Everything from the first dot on is dropped and ".bin" is added. So "intro.wav"
                // becomes "intro.bin", and "intro.v2.wav" also becomes "intro.bin".
                string filePath = fileName.Split('.')[0] + ".bin";
                string binFilePath = Path.Combine(binFolderPath, filePath);

                var curEntry = new ManifestEntry(binFilePath, (ushort)destinationSector);
                entries.Add(curEntry);
            }

            return entries;
        }

        private void SendEntry()
        {
            // Sends the entry at _entryIndex as an "au" sistr carrying the uploader id, the .bin
            // path and the destination sector as decimal text.
            var entry = _entries[_entryIndex];
            Dictionary<string, string> args = new Dictionary<string, string>
            {
                { "auid", _audioUploaderId.ToString() },
                { "path", entry.Path },
                { "destsec", entry.DestinationSector.ToString() }
            };
            var sistr = SistrFactory.MakeSistr('x', "au", args);
            _fb.SendSistr(sistr);
        }

        private void UploadComplete()
        {
            // Teardown finishes before the event is raised, so a handler of AudioUploadComplete
            // can start a new upload on this same instance.
            _busy = false;
            NativeBridge.ReceivedSistr -= NativeBridge_ReceivedSistr;
            DestroyUploader();

            if (AudioUploadComplete == null)
            {
                DLog.Warn("Audio upload complete, but no one is listening to the completed event!");
                return;
            }
            AudioUploadComplete(this, System.EventArgs.Empty);
        }

        private void UploadFail(ErrorCode code, int internalErrorCode = 0)
        {
            // Teardown happens before AudioUploadError is raised, so a failure handler also sees
            // the uploader idle and unsubscribed.
            _busy = false;
            NativeBridge.ReceivedSistr -= NativeBridge_ReceivedSistr;
            DestroyUploader();

            if (AudioUploadError == null)
            {
                DLog.Warn("Audio upload failed with code %s, but no one is listening to the failure event!", code);
                return;
            }
            AudioUploadError(this, new AudioUploadErrorEventArgs(code, internalErrorCode));
        }

        private void UploadProgress(float progress)
        {
            // With 4 entries, _entryIndex 1 and a reported progress of 0.5, the value is (1 + 0.5)
            // / 4 = 0.375.
            float combinedProgress = (_entryIndex + progress) / _entries.Count;
            if (AudioUploadProgress != null)
            {
                AudioUploadProgress(this, new AudioUploadProgressEventArgs(combinedProgress));
            }
        }

        #region Native Bridge

        private void NativeBridge_ReceivedSistr(object sender, ReceivedSistrEventArgs e)
        {
            if (e.Sistr.Type != 'x')
            {
                return;
            }

            var dict = e.Sistr.DataDictionary;

            // Check that we are getting a sistr from our uploader
            if (!dict.ContainsKey("auid") || int.Parse(dict["auid"]) != _audioUploaderId)
            {
                return;
            }

            // Any other sistr name from this uploader falls through and is ignored.
            switch (e.Sistr.Name)
            {
                case "audone":
                    HandleFileComplete();
                    break;
                case "aufail":
                    UploadFail(ErrorCode.InternalError, int.Parse(dict["code"]));
                    break;
                case "auprog":
                    UploadProgress(float.Parse(dict["progress"], CultureInfo.InvariantCulture));
                    break;
            }

        }

        #endregion

        #region Send Sistrs

        private void CreateUploader()
        {
            var sistr = SistrFactory.MakeSistr('x', "createupman", null);
            // The value SendSistr returns is taken as the new uploader's id.
            _audioUploaderId = _fb.SendSistr(sistr);

            if (_audioUploaderId <= 0)
            {
                // 0 or negative is an error state, either of invalid parameters or if we are already holding
                // another audio uploader
                DLog.Error("Could not make audio uploader, error: " + _audioUploaderId);
                UploadFail(ErrorCode.CreateAudioUploaderFailed);
            }
        }

        private void DestroyUploader()
        {
            if (_audioUploaderId <= 0)
            {
                return;
            }

            var args = new Dictionary<string, string> {{"auid", _audioUploaderId.ToString()}};
            var sistr = SistrFactory.MakeSistr('x', "destroyupman", args);
            // The id is cleared before the command goes out, so a later teardown sees 0 and sends
            // no second destroy.
            _audioUploaderId = 0;
            _fb.SendSistr(sistr);
        }

        #endregion

        /// <summary>
        /// Runs on each "audone" reply: it advances to the next entry, and stepping past the last
        /// one finishes the upload.
        /// </summary>
        private void HandleFileComplete()
        {
            _entryIndex++;
            if (_entryIndex >= _entries.Count)
            {
                // We are done
                UploadComplete();
                return;
            }

            SendEntry();
        }
    }
}
