/*
 * Turns downloaded audio image parts into an AudioImage.bin in the persistent data folder that has
 * passed an MD5 check, and reads the block layout of such an image. ProcessImageFiles is a
 * coroutine with three stages. First it joins the split zip parts with MergeFiles and checks the
 * zip's MD5. Next it unpacks the zip with DecompressFile and checks the bin's MD5. Last it
 * rechecks the bin and raises AudioProcessingComplete, or deletes the bin and raises
 * AudioProcessingFailed. Each file it produces is registered with the ContentAssetManager under
 * the same three metadata values. GenerateBlocksHeaderCRC and GetLastBlock walk the bin's block
 * headers, which start after a 128 KB envelope.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;
using Cars.ContentManagement;

using Cars.IO.Utils;
using Cars.ToyAdapter;
using Cars.ToyData.Updaters;
using Cars.Utils;

namespace Cars.ToyUpdate
{
    public class ToyAudioImageUtil : MonoBehaviour
    {

        #region Events

        public event EventHandler<UIntEventArgs> BlockHeaderCRCCalculated = null;
        public event EventHandler<EventArgs> AudioProcessingComplete = null;
        public event EventHandler<EventArgs> AudioProcessingFailed = null;

        #endregion Events

        #region Fields
        // 32 bytes
        private const uint HEADERSIZE = 32;
        //128 kb
        private const uint BLOCKSIZE = 128 * 1024;
        private const string BUNDLE_PREFIX = "LMQ_ToyAudio_";
        private const string AUDIO_IMAGE_FILENAME = "AudioImage";
        private const string AUDIO_CRC_META_KEY = "Audio Image Version";
        private const string BIN_MD5_META_KEY = "BinMD5";
        private const string ZIP_MD5_META_KEY = "ZipMD5";


        /// <summary>
        /// Set in the Unity inspector; it holds the asset entries and metadata that the processing
        /// stages read and write.
        /// </summary>
        [SerializeField]
        private ContentManagement.ContentAssetManager _assetManager;

        #endregion Fields

        /// <summary>
        /// Builds the metadata attached to each asset this class registers, so the zip and bin
        /// entries carry the same two MD5s and the version value.
        /// </summary>
        private Dictionary<string, string> CreateMetaData(string binMD5, string zipMD5, string crc)
        {
            var meta = new Dictionary<string, string>();
            meta.Add(BIN_MD5_META_KEY, binMD5);
            meta.Add(ZIP_MD5_META_KEY, zipMD5);
            meta.Add(AUDIO_CRC_META_KEY, crc);

            return meta;
        }




        /// <summary>
        /// Stage one runs only when the split asset entry exists. Stages two and three depend on
        /// the AudioImage entry and on which of the zip and bin files are on disk, so a run can
        /// resume from an earlier one; for example, a leftover verified bin with no split entry
        /// goes straight to stage three.
        /// </summary>
        public IEnumerator ProcessImageFiles(string language)
        {
            // Split parts are kept in a folder per language; for example, language "en" reads the
            // folder LMQ_ToyAudio_en.
            var splitImageDirectory = Path.Combine(Application.persistentDataPath, BUNDLE_PREFIX + language);
            var splitAudioImageName = "AudioImage01";
            var binPath = Path.Combine(Application.persistentDataPath, "AudioImage.bin");
            var zipPath = Path.Combine(Application.persistentDataPath, "AudioImage.zip");

            var zipMD5 = string.Empty;
            var binMD5 = string.Empty;
            var crc = string.Empty;
            var assetData = _assetManager.AssetData(splitAudioImageName);
            yield return new WaitForEndOfFrame(); //wait for the end of the frame in case the downloader just finished and asset data is still unavailable

            // First, merge files and decompress them to obtain the audio image   

            if (assetData != null)
            {

                binMD5 = assetData.MetaDataValue(BIN_MD5_META_KEY);
                zipMD5 = assetData.MetaDataValue(ZIP_MD5_META_KEY);
                crc = assetData.MetaDataValue(AUDIO_CRC_META_KEY);
                CreateMetaData(binMD5,
                    zipMD5,
                    crc);

                // Waits for the whole merge before checking the result, because MergeFiles yields
                // once per part.
                yield return StartCoroutine(MergeFiles(splitImageDirectory, zipPath));

                // A missing or mismatched zip is deleted, while the split folder is kept, so a
                // later run can merge the parts again.
                if (!File.Exists(zipPath) || !IOUtils.CheckFileMD5(zipPath, zipMD5))
                {
                    DeleteFile(zipPath);
                    AudioProcessingFailed.Raise(this, EventArgs.Empty);
                    yield break;
                }


                yield return new WaitForEndOfFrame(); //wait for the end of the frame in case the downloader just finished and asset data is still unavailable

                var zipAsset = new AssetData(zipPath, zipMD5, CreateMetaData(
                    binMD5,
                    zipMD5,
                    crc));

                // The zip is registered only after its MD5 check passes. The split folder is then
                // removed in a separate coroutine that this one does not wait for.
                _assetManager.AddAsset(zipAsset);
                StartCoroutine(DeleteAssetDirectory(splitImageDirectory));

            }
            // This single lookup supplies the metadata for both stage two and stage three; it is
            // not repeated after stage two registers the bin.
            assetData = _assetManager.AssetData(AUDIO_IMAGE_FILENAME);
            // Second, decompress the .image file

            if (assetData != null && File.Exists(zipPath))
            {
                binMD5 = assetData.MetaDataValue(BIN_MD5_META_KEY);
                zipMD5 = assetData.MetaDataValue(ZIP_MD5_META_KEY);
                crc = assetData.MetaDataValue(AUDIO_CRC_META_KEY);

                CreateMetaData(binMD5,
                    zipMD5,
                    crc);

                // Unpacks into the persistent data folder, which is where binPath expects
                // AudioImage.bin to appear.
                yield return StartCoroutine(DecompressFile(zipPath, Application.persistentDataPath));


                //This name has to match the name and the extension for the asset data bin
                if (!File.Exists(binPath) || !IOUtils.CheckFileMD5(binPath, binMD5))
                {
                    DeleteFile(binPath);
                    AudioProcessingFailed(this, EventArgs.Empty);
                    yield break;
                }

                var binAssetData = new AssetData(
                      binPath,
                        binMD5,
                        CreateMetaData(
                            binMD5,
                            zipMD5,
                            crc));

                // The zip is removed only after the bin passes its check, so a failed unpack
                // leaves the zip in place for another attempt.
                DeleteFile(zipPath);
                _assetManager.AddAsset(binAssetData);
            }
            //Third, check if the .bin file wrote correctly
            if (assetData != null && File.Exists(binPath))
            {
                binMD5 = assetData.MetaDataValue(BIN_MD5_META_KEY);

                // Also checks a bin left over from an earlier run; a bin that exists but fails the
                // check falls through to be deleted below.
                if (IOUtils.CheckFileMD5(binPath, binMD5))
                {
                    var newAudioData = _assetManager.AssetData(AUDIO_IMAGE_FILENAME);

                    AudioProcessingComplete.Raise(this, EventArgs.Empty);
                    yield break;
                }
            }
            // Reached when there is no AudioImage entry, no bin on disk, or a bin whose MD5
            // differs.
            DeleteFile(binPath);
            AudioProcessingFailed.Raise(this, EventArgs.Empty);
        }

        /// <summary>
        /// Each file is overwritten with one zero byte before it is deleted, and its asset entry is
        /// removed under the file name without extension; one file is handled per frame.
        /// </summary>
        private IEnumerator DeleteAssetDirectory(string directory)
        {
            if (!Directory.Exists(directory))
            {
                yield break;
            }

            var files = Directory.GetFiles(directory);

            var clear = new byte[1];
            for (int i = 0; i < files.Length; i++)
            {
                var name = Path.GetFileNameWithoutExtension(files[i]);
                File.WriteAllBytes(files[i], clear);
                File.Delete(files[i]);
                _assetManager.DeleteAsset(name);
                yield return null;
            }

            Directory.Delete(directory);

        }
        /// <summary>
        /// Replaces the file's contents with a single zero byte before deleting it.
        /// </summary>
        private void DeleteFile(string path)
        {
            File.WriteAllBytes(path, new byte[1]);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// Merges files into a .zip file to be extracted to a .image file
        /// </summary>
        /// <returns>The files.</returns>
        /// <param name="directory">Directory.</param>
        /// <param name="outFilePath">Out file path.</param>
        public IEnumerator MergeFiles(string directory, string outFilePath)
        {
            // Only the .zip files in the folder are joined, sorted by name, so the part names
            // decide the byte order of the merged zip.
            string[] filePaths = Directory.GetFiles(directory, "*.zip");
            Array.Sort<string>(filePaths);

            // FileMode.Create truncates any existing output, so a rerun does not append to an old
            // zip.
            using (FileStream writeStream = new FileStream(outFilePath, FileMode.Create))
            {
                writeStream.Position = 0;
                int i = 0;
                while (i < filePaths.Length)
                {

                    var info = new System.IO.FileInfo(filePaths[i]);
                    // Each part is read whole and appended, and the coroutine then yields one
                    // frame per part.
                    writeStream.Write(File.ReadAllBytes(filePaths[i]), 0, (int)info.Length);
                    writeStream.Flush();
                    yield return null;
                    i++;
                }
                yield return null;
                writeStream.Flush();
                writeStream.Close();
            }
            yield return null;

        }

        /// <summary>
        /// Generates the CRC code for every instructions for writing blocks in a .bin file
        /// </summary>
        /// <returns>The blocks header CR.</returns>
        /// <param name="filePath">File path.</param>
        /// <param name="blockCount">Block count.</param>
        public uint GenerateBlocksHeaderCRC(string filePath, uint blockCount)
        {
            // Each entry starts with a 28-byte header whose bytes 8 to 11 hold the payload length.
            // The entry spans that length plus the 32-byte header, rounded up to whole 128 KB
            // blocks, and the next header sits at the next block boundary. All headers read are
            // joined and passed to ComputeCRC.
            var buffer = new List<byte>();
            // This is the block index of the next header; block 0 is the envelope, so the first
            // header is at block 1, offset 131072.
            uint blocks = 1;



            using (System.IO.Stream stream = new FileStream(filePath, FileMode.Open))
            {
                var instructions = new byte[28];

                var size = new byte[4];

                //plus the added 128k for envelope

                stream.Position = (int)BLOCKSIZE;

                // With blockCount 0 the walk runs to the end of the stream. Otherwise it continues
                // while the next block index is at most blockCount; for example, blockCount 3 with
                // a first entry of 2 blocks still reads a second header at block 3.
                while (blocks <= blockCount || (blockCount == 0 && stream.Position < stream.Length))
                {

                    stream.Read(instructions, 0, 28);
                    for (var i = 0; i < 4; i++)
                    {
                        size[i] = instructions[i + 8];

                    }
                    // The length is read in the platform's byte order. Example: a length of 200000
                    // gives 200032 bytes, which is one full block plus a remainder, so 2 blocks,
                    // and the next header is at block 3, offset 393216.
                    var totalSize = System.BitConverter.ToUInt32(size, 0) + HEADERSIZE;

                    //block reference
                    var b = totalSize / (BLOCKSIZE);

                    //round up remainder
                    b = b + (totalSize % BLOCKSIZE == 0 ? (uint)0 : 1); //block reference

                    blocks += b;
                    //plus the added 128k for envelope
                    stream.Position = (int)(blocks * BLOCKSIZE);

                    // Only the header bytes enter the checksum, not the payloads.
                    buffer.AddRange(instructions);
                }
                var crc = ComputeCRC(buffer.ToArray());

                return crc;
            }
        }
        /// <summary>
        /// Walks every header to the end of the file, as GenerateBlocksHeaderCRC does with
        /// blockCount 0, and returns the block where the last entry starts. For example, entries of
        /// 2 and 1 blocks move blocks through 1, 3 and 4, so 3 is returned; with nothing after the
        /// envelope it returns 1.
        /// </summary>
        public uint GetLastBlock(string filePath)
        {
            var buffer = new List<byte>();
            uint blocks = 1;
            uint preBlocks = 1;


            using (System.IO.Stream stream = new FileStream(filePath, FileMode.Open))
            {
                var instructions = new byte[28];
                var size = new byte[4];

                //plus the added 128k for envelope
                stream.Position = (int)BLOCKSIZE;
                //blocks start at 128k.

                while (stream.Position < stream.Length)
                {
                    stream.Read(instructions, 0, 28);
                    for (var i = 0; i < 4; i++)
                    {
                        size[i] = instructions[i + 8];
                    }
                    var totalSize = System.BitConverter.ToUInt32(size, 0) + HEADERSIZE;

                    //block reference
                    var b = totalSize / BLOCKSIZE;

                    //round up remainder
                    b = b + (totalSize % BLOCKSIZE == 0 ? (uint)0 : 1); //block reference
                                                                        //block reference

                    preBlocks = blocks;

                    // blocks moves past the entry just read, while preBlocks, set just above,
                    // still holds the block where that entry began.
                    blocks += b;
                    //plus the added 128k for envelope
                    stream.Position = (int)(blocks * BLOCKSIZE);


                    buffer.AddRange(instructions);

                }
                // Here the checksum is only logged; the method returns the block index.
                var crc = ComputeCRC(buffer.ToArray());

                Debug.Log("CRC: " + crc);
                return preBlocks;
            }
        }

        /// <summary>
        /// Standard reflected CRC-32 with polynomial 0xEDB88320, initial value 0xFFFFFFFF and a
        /// final inversion.
        /// </summary>
        private static uint ComputeCRC(byte[] data)
        {

            uint crc = 0xFFFFFFFF;
            for (uint i = 0; i < data.Length; i++)
            {
                crc ^= data[i];
                for (uint j = 8; j > 0; j--)
                {
                    // ~((crc & 1) - 1) is all ones when the low bit is 1 and zero when it is 0, so
                    // the polynomial is XORed in only for a set bit, without a branch.
                    crc = (crc >> 1) ^ (0xedb88320 & ~((crc & 1) - 1));
                }
            }
            return ~crc;
        }
        #region Decompress
        /// <summary>
        /// Extracts each entry under targetDir, copying at most bufferSize bytes (256 KB by
        /// default) per frame so that a large entry is spread over many frames.
        /// </summary>
        public IEnumerator DecompressFile(string zipPath, string targetDir, int bufferSize = 262144)
        {
            // unzip with a yield
            string baseDir = Path.GetFullPath(string.IsNullOrEmpty(targetDir) ? "." : targetDir);
            // The trailing separator makes the prefix test below match only paths inside the
            // folder, not a sibling folder whose name starts with the same text.
            if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                baseDir += Path.DirectorySeparatorChar;
            }

            using (FileStream stream = File.OpenRead(zipPath))
            {
                ICSharpCode.SharpZipLib.Zip.ZipFile zipFile = new ICSharpCode.SharpZipLib.Zip.ZipFile(stream);
                foreach (ZipEntry entry in zipFile)
                {
                    string targetFile = Path.GetFullPath(Path.Combine(targetDir, entry.Name));
                    // Entries whose resolved path falls outside the target folder, such as a name
                    // beginning with ../, are skipped.
                    if (!targetFile.StartsWith(baseDir, StringComparison.Ordinal))
                    {
                        continue;
                    }
                    FileStream outputFile;

                    using (outputFile = File.Create(targetFile))
                    {
                        // An entry of size zero still produces an empty file.
                        if (entry.Size > 0)
                        {
                            Stream zippedStream = zipFile.GetInputStream(entry);
                            byte[] dataBuffer = new byte[bufferSize];
                            int readBytes;
                            while ((readBytes = zippedStream.Read(dataBuffer, 0, bufferSize)) > 0)
                            {
                                outputFile.Write(dataBuffer, 0, readBytes);
                                outputFile.Flush();
                                yield return null;
                            }
                        }
                    }
                    // Yields once more per entry, so even an empty entry takes one frame.
                    yield return null;

                }

            }
        }
        #endregion Decompress
    }
}
