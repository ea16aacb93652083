/*
 * Unpacks the movie archive into persistent storage once it is downloaded, and checks whether the
 * unpacked movie files are complete. On Awake the component subscribes to the download component's
 * bundle event only when the files are incomplete, then tries to unpack at once in case the
 * archive is already on disk. Unpacking runs as a coroutine that sets a static flag while it runs
 * and raises DecompressionComplete after the last entry. Completeness is judged only by folder
 * layout and exact file counts, not by file contents.
 */
using System;
using System.Collections;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using Cars.ContentManagement;
using UnityEngine;

namespace Cars.WatchWithMe
{
    public class DecompressMovieDataBehaviour : MonoBehaviour
    {
        [SerializeField] ContentBundleDownloadBehaviour _downloadBehaviour;

        const string _wwmDir = "LMQ_WWM";
        const string _moviesDir = "Movies";
        const string _carsOneDir = "Cars1";
        const string _carsTwoDir = "Cars2";
        const string _carsThreeDir = "Cars3";
        const int _carsOneFileCount = 24;
        const int _carsTwoFileCount = 22;
        const int _carsThreeFileCount = 21;

        /// <summary>
        /// Static, so DecompressingFiles reports the same state for every instance; it is set when
        /// a DecompressFile coroutine starts and cleared only when that coroutine reaches its end.
        /// </summary>
        static bool _decompressing = false;
        /// <summary>
        /// Order matters: index 1 is the only folder checked for the third movie.
        /// </summary>
        static readonly string[] _languages = {
            "Chinese",
            "English",
            "French",
            "German",
            "Italian",
            "Japanese",
            "Korean",
            "Spanish"
        };

        public EventHandler<EventArgs> DecompressionComplete;

        public static bool DecompressingFiles { get { return _decompressing; } }

        void Awake()
        {
            // Listening is needed only while the files are incomplete, since a complete set makes
            // every later unpack attempt a no-op.
            if (!DoWatchWithMeFilesExist())
            {
                _downloadBehaviour.BundleDownloaded += _downloadBehaviour_BundleDownloaded;
            }

            // Runs even after subscribing, so an archive already on disk from an earlier download
            // is unpacked without waiting for a new event.
            TryToDecompress();
        }

        void _downloadBehaviour_BundleDownloaded(object sender, BundleEventArgs e)
        {
            // Other bundles also raise this event, so only the bundle named like the archive
            // folder triggers an unpack.
            if (e.ContentBundle.Name == _wwmDir)
            {
                TryToDecompress();
            }
        }

        void TryToDecompress()
        {
            string directory = Path.Combine(Application.persistentDataPath, _wwmDir);
            string zipFilePath = Path.Combine(directory, "Movies.zip");

            // Does nothing if the folder or archive is absent, or if a complete set already
            // exists, so repeated calls after a successful unpack have no effect.
            if (Directory.Exists(directory) && File.Exists(zipFilePath) && !DoWatchWithMeFilesExist())
            {           
                StartCoroutine(DecompressFile(zipFilePath, directory));
            }
        }

        /// <summary>
        /// Writes each entry in chunks of bufferSize bytes (262144 by default, i.e. 256 KiB) and
        /// yields after every chunk and every entry, so a large archive is spread over many frames.
        /// </summary>
        public IEnumerator DecompressFile(string zipPath, string targetDir, int bufferSize = 262144)
        {
            _decompressing = true;
            string baseDir = Path.GetFullPath(targetDir);
            // The trailing separator keeps the prefix check below exact: with base /data/LMQ_WWM/,
            // a sibling path such as /data/LMQ_WWM2/a.mp4 does not match.
            if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                baseDir += Path.DirectorySeparatorChar;
            }

            using (FileStream stream = File.OpenRead(zipPath))
            {
                var zipFile = new ZipFile(stream);
                foreach (ZipEntry entry in zipFile)
                {
                    var targetFile = Path.GetFullPath(Path.Combine(targetDir, entry.Name));
                    // Entries whose resolved path leaves the target folder are skipped; for
                    // example ../x.mp4 resolves to /data/x.mp4, which lacks the base prefix.
                    if (!targetFile.StartsWith(baseDir, StringComparison.Ordinal))
                    {
                        continue;
                    }

                    // Any entry whose resolved path has no extension is created as a directory
                    // instead of being written as a file.
                    if (string.IsNullOrEmpty(Path.GetExtension(targetFile)))
                    {
                        Directory.CreateDirectory(targetFile);  
                        continue;
                    }

                    // Parent folders are created first because an entry for a file may come
                    // before, or without, an entry for its folder.
                    Directory.CreateDirectory(Path.GetDirectoryName(targetFile));
                    using (FileStream outputFile = File.Create(targetFile))
                    {
                        // A zero-size entry still leaves an empty file, because File.Create has
                        // already run.
                        if (entry.Size > 0)
                        {
                            var zippedStream = zipFile.GetInputStream(entry);
                            var dataBuffer = new byte[bufferSize];
                            int readBytes;
                            while ((readBytes = zippedStream.Read(dataBuffer, 0, bufferSize)) > 0)
                            {
                                outputFile.Write(dataBuffer, 0, readBytes);
                                outputFile.Flush();
                                yield return null;
                            }
                        }
                    }
                    yield return null;
                }
            }

            _decompressing = false;
            DecompressionComplete.Raise(this, EventArgs.Empty);
        }

        /// <summary>
        /// Cars1 and Cars2 must pass the check for all eight languages and Cars3 only the English
        /// check; the first failing movie returns false.
        /// </summary>
        public static bool DoWatchWithMeFilesExist()
        {
            string directory = Path.Combine(Application.persistentDataPath, _wwmDir);
            string moviesDirectory = Path.Combine(directory, _moviesDir);
            if (!Directory.Exists(moviesDirectory) || !Directory.Exists(moviesDirectory))
            {
                return false;
            }

            string carsOneDir = Path.Combine(moviesDirectory, _carsOneDir);
            if (!DoFilesExistForMovie(carsOneDir, _carsOneFileCount))
            {
                return false;
            }

            string carsTwoDir = Path.Combine(moviesDirectory, _carsTwoDir);
            if (!DoFilesExistForMovie(carsTwoDir, _carsTwoFileCount))
            {
                return false;
            }

            string carsThreeDir = Path.Combine(moviesDirectory, _carsThreeDir);
            if (!DoFilesExistForMovie(carsThreeDir, _carsThreeFileCount, true))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// A movie folder must hold exactly two files directly inside it, plus language subfolders
        /// that each hold exactly fileCount files; for example, Cars1 needs eight folders of 24
        /// files each.
        /// </summary>
        static bool DoFilesExistForMovie(string directory, int fileCount, bool englishCheckOnly = false)
        {
            if (!Directory.Exists(directory))
            {
                return false;
            }

            string[] files = Directory.GetFiles(directory);
            if (files == null || files.Length != 2)
            {
                return false;
            }

            if (englishCheckOnly)
            {
                var directoryPath = Path.Combine(directory, _languages[1]);
                if (!Directory.Exists(directoryPath))
                {
                    return false;
                }

                var filesList = Directory.GetFiles(directoryPath);
                if (filesList == null || filesList.Length != fileCount)
                {
                    return false;
                }

                return true;
            }

            for(int i = 0; i < _languages.Length; i++)
            {
                var directoryPath = Path.Combine(directory, _languages[i]);
                if (!Directory.Exists(directoryPath))
                {
                    return false;
                }

                var filesList = Directory.GetFiles(directoryPath);
                if (filesList == null || filesList.Length != fileCount)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Removes the handler so the download component no longer calls into this destroyed
        /// component.
        /// </summary>
        void OnDestroy()
        {
            if (_downloadBehaviour != null)
            {
                _downloadBehaviour.BundleDownloaded -= _downloadBehaviour_BundleDownloaded;
            }
        }
    }
}
