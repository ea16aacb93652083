/*
 * Describes one content file: its name, extension, full path, MD5 and key/value metadata. It is
 * filled either from a bundle manifest entry or from values passed in directly. The class and its
 * four properties carry the binary serialization attribute, but the metadata dictionary does not.
 * DoesAssetExist checks the file at FilePath against the stored MD5.
 */
using System.Collections.Generic;
using IO.Utils;
using WelvaFen;
using Sytavan.Platform.Content;
using System.IO;
using UnityEngine;

namespace Cars.ContentManagement
{
    [SytavanBinarySerializable]
    public class AssetData
    {
        public AssetData(Bundle bundle, Asset asset)
        {
            UpdateAssetData(bundle, asset);
        }

        /// <summary>
        /// FileName drops the extension; FileExtension keeps the leading dot.
        /// </summary>
        public AssetData(string filePath, string md5, Dictionary<string, string> metadata)
        {
            FilePath = filePath;
            FileName = Path.GetFileNameWithoutExtension(filePath);
            FileExtension = Path.GetExtension(filePath);
            MD5 = md5;

            foreach (KeyValuePair<string, string> item in metadata)
            {
                _metaData.Add(item.Key, item.Value);
            }
        }

        [SytavanBinarySerializable]
        public string FileName { get; set; }

        [SytavanBinarySerializable]
        public string FileExtension { get; set; }

        [SytavanBinarySerializable]
        public string FilePath { get; set; }

        [SytavanBinarySerializable]
        public string MD5 { get; set; }

        /// <summary>
        /// Returns an empty string when the key is absent, instead of throwing.
        /// </summary>
        public string MetaDataValue(string key)
        {
            return !_metaData.ContainsKey(key) ? string.Empty : _metaData[key];
        }

        /// <summary>
        /// Example: bundle "cars" and asset file "models/car.bin" give FileName "car",
        /// FileExtension ".bin" and FilePath persistentDataPath/cars/models/car.bin.
        /// </summary>
        public void UpdateAssetData(Bundle bundle, Asset asset)
        {
            string filename = Path.GetFileName(asset.File);

            FileName = Path.GetFileNameWithoutExtension(filename);
            FileExtension = Path.GetExtension(filename);
            FilePath = Path.Combine(Application.persistentDataPath, bundle.Name);
            FilePath = Path.Combine(FilePath, asset.File);
            MD5 = asset.MD5;

            // Store the meta data.
            GatherMetaData(asset);
        }

        /// <summary>
        /// Dictionary.Add throws on a key already stored, so metadata keys must not repeat those
        /// already held.
        /// </summary>
        private void GatherMetaData(Asset asset)
        {
            for (int i = 0; i < asset.Metadata.Count; ++i)
            {
                _metaData.Add(asset.Metadata[i].Key, asset.Metadata[i].Value);
            }
        }

        public bool DoesAssetExist()
        {
            return IOUtils.FileExistsMD5Check(FilePath, MD5);
        }

        private Dictionary<string, string> _metaData = new Dictionary<string, string>();
    }
}
