/*
 * Keeps an in-memory map from file names without extension to AssetData, fed by a downloader and
 * by fetch behaviours. Start subscribes to both. Each downloaded asset is added and AssetsUpdated
 * is raised. Fetch behaviours report existing assets, which are added only if their name is
 * unknown and their file is on disk. AddAsset replaces an entry with the same name, deleting the
 * old file first when its path differs. OnDestroy detaches the handlers.
 */
using System;
using System.Collections.Generic;
using WelvaFen;
using Sytavan.Platform.Content;
using UnityEngine;
using System.IO;
using IO.Utils;
using Cars.ContentManagement.Fetch;

namespace Cars.ContentManagement
{
    public class ContentAssetManager : MonoBehaviour
    {
        public event EventHandler<EventArgs> AssetsUpdated;

        // Start is called before the first frame update
        void Start()
        {
            _downloader.AssetDownloaded += _downloader_AssetDownloaded;
            for (int i = 0; i < _fetchBehaviours.Length; ++i)
            {
                _fetchBehaviours[i].FilteringExistingAsset += Handle_FilteringExistingAsset;
            }
        }

        /// <summary>
        /// Returns null for an unknown name.
        /// </summary>
        public AssetData AssetData(string filename)
        {
            if (_assetLookup.ContainsKey(filename))
            {
                return _assetLookup[filename];
            }
            return null;
        }

        /// <summary>
        /// The file is deleted only when it passes the MD5 check; the map entry is removed either
        /// way. Setting the attributes to Normal clears read-only so File.Delete can remove the
        /// file.
        /// </summary>
        public void DeleteAsset(string filename)
        {
            if (_assetLookup.ContainsKey(filename))
            {
                if (_assetLookup[filename].DoesAssetExist())
                {
                    string path = Path.GetDirectoryName(_assetLookup[filename].FilePath);
                    File.SetAttributes(_assetLookup[filename].FilePath, FileAttributes.Normal);
                    File.Delete(_assetLookup[filename].FilePath);
                }
                _assetLookup.Remove(filename);
            }

        }

        /// <summary>
        /// Example: "car" stored at a/car.bin and then added at b/car.bin gives different paths, so
        /// the old file and entry are removed and the new data is stored. With the same path, only
        /// the entry is replaced and the file stays.
        /// </summary>
        public void AddAsset(AssetData data)
        {
            if (_assetLookup.ContainsKey(data.FileName))
            {
                if (_assetLookup[data.FileName].FilePath != data.FilePath)
                {
                    Debug.Log("DELETING ASSET");
                    DeleteAsset(data.FileName);
                }
                _assetLookup[data.FileName] = data;

            }
            else
            {
                _assetLookup.Add(data.FileName, data);
            }
        }

        /// <summary>
        /// Known names are skipped, so data from a download is not overwritten. This path checks
        /// only that the file exists, not its MD5.
        /// </summary>
        private void Handle_FilteringExistingAsset(object sender, AssetEventArgs e)
        {
            if (!_assetLookup.ContainsKey(e.Data.FileName))
            {
                string path = System.IO.Path.GetDirectoryName(e.Data.FilePath);
                if (Directory.Exists(path) && System.IO.File.Exists(e.Data.FilePath))
                {
                    this.AddAsset(e.Data);
                    return;
                }
            }
        }

        /// <summary>
        /// AssetsUpdated is raised only after the map holds the new entry.
        /// </summary>
        private void _downloader_AssetDownloaded(object sender, AssetEventArgs e)
        {
            AddAsset(e.Data);
            AssetsUpdated.Raise(this, EventArgs.Empty);
        }

        /// <summary>
        /// Entries are keyed by manifest file name without extension. Existing entries are updated
        /// in place, which also adds the manifest metadata to what they already hold.
        /// </summary>
        private void AddAssetDataFromBundle(Bundle bundle)
        {
            for (int i = 0; i < bundle.Manifest.Assets.Count; ++i)
            {
                string filename = Path.GetFileNameWithoutExtension(bundle.Manifest.Assets[i].File);

                if (_assetLookup.ContainsKey(filename))
                {
                    _assetLookup[filename].UpdateAssetData(bundle, bundle.Manifest.Assets[i]);
                    continue;
                }

                _assetLookup.Add(filename, new AssetData(bundle, bundle.Manifest.Assets[i]));
            }
        }

        /// <summary>
        /// Null checks guard serialized references that may be unset or destroyed.
        /// </summary>
        void OnDestroy()
        {
            if (_downloader != null)
            {
                _downloader.AssetDownloaded -= _downloader_AssetDownloaded;
            }
            for (int i = 0; i < _fetchBehaviours.Length; ++i)
            {
                if (_fetchBehaviours[i] != null)
                {
                    _fetchBehaviours[i].FilteringExistingAsset -= Handle_FilteringExistingAsset;
                }
            }
        }

        private const string ASSET_DATA_FILENAME = "Content.bin";

        [SerializeField]
        private ContentBundleDownloadBehaviour _downloader = null;

        [SerializeField]
        private AbstractBundleFetchBehaviour[] _fetchBehaviours = null;

        private BinarySerializer _serializer = new BinarySerializer();
        private Dictionary<string, AssetData> _assetLookup = new Dictionary<string, AssetData>();

    }
}
