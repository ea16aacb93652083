/*
 * Decides which parts of a toy's language audio bundle still need downloading. Fetch checks the
 * toy's firmware versions and language before handing off to the base fetch. When the bundle
 * arrives, FilterBundle reads its metadata, polls the toy through the adapter for the block count
 * and CRC of its installed audio, and compares them with the manifest. A match with no update flag
 * ends with an emptied manifest. Otherwise a valid local .bin or .zip image is reused, or manifest
 * assets already on disk with matching MD5 are dropped and other files in the bundle folder are
 * deleted, and FetchComplete reports null or the remaining bundle.
 */
using Cars.Health;
using Cars.InputAbstraction;
using Cars.IO.Utils;
using Cars.SytavanPlatform;
using Cars.ToyAdapter;
using Cars.ToyData;
using Cars.Utils;
using Sytavan.Platform;
using Sytavan.Platform.Content;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Cars.ContentManagement.Fetch
{
	public class ToyAudioBundleFetchBehaviour : AbstractBundleFetchBehaviour
	{
		private const string BUNDLE_PREFIX = "LMQ_ToyAudio_";
		private const string ZIP_METADATA_KEY = "ZipMD5";
		private const string BIN_METADATA_KEY = "BinMD5";
		private const string AUDIO_FILE_NAME = "AudioImage";
		private const string VERSION_METADATA_KEY = "Audio Image Version";
		private const string HEADER_CRC_META_KEY = "AudioHeaderCRC";
		private const string LAST_BLOCK_META_KEY = "LastAudioBlock";
		private const int MIN_NORDIC_MAJOR = 2;
		private const int MIN_NORDIC_MINOR = 173;
		private const int MIN_ST_MAJOR = 8;
		private const int MIN_ST_MINOR = 132;
		private const string AUDIO_NORDIC_VERSION = "3.172.0";

		[SerializeField]
		private ToyDataVersionProviderBehaviourContainer _toyDataProvider;

		[SerializeField]
		private ILMQToyAdapter _toyAdapter;

		public override string BundleID
		{
			get
			{
				// The pending language wins over the toy's current one, so a language switch
				// fetches the new language's bundle; null is returned when neither is set or the
				// language is the provider's Unknown value.
				var language = string.IsNullOrEmpty(_toyDataProvider.PendingLanguage) ? _toyDataProvider.ToyLanguage : _toyDataProvider.PendingLanguage;

				Debug.Log("ToyAudioBundleFetchBehavior " + language);

				if (!string.IsNullOrEmpty(language) && language != _toyDataProvider.Unknown)
				{
					return BUNDLE_PREFIX + language;
				}

				return null;
			}
		}

		private Bundle _receivedBundle = null;
		private string _calculatedMD5;
		private string _bundleDir;
		private string _binPath;
		private string _zipPath;

		private uint _bundleAudioVersion;
		private string _bundleAudioVersionString;
		private string _bundleZipMd5;
		private string _bundleBinMd5;
		private string _bundleBlockCount;
		private string _bundleHeaderCrc;

		private uint _toyBlockCount;
		private uint _toyAudioHeaderCrc;
		private bool _toyLastBlockReceived;
		private Dictionary<string, string> _metaData;

		/// <summary>
		/// True when below the minimum: 2.172 has an equal Major and 172 &lt; 173, so it is true;
		/// 2.173 and 3.0 give false. IsStVersionMin applies the same test against 8.132.
		/// </summary>
		private bool IsNordicVersionMin()
		{
			return (_toyDataProvider.NordicVersion.Major < MIN_NORDIC_MAJOR) ||
			       (_toyDataProvider.NordicVersion.Major == MIN_NORDIC_MAJOR && _toyDataProvider.NordicVersion.Minor < MIN_NORDIC_MINOR);
		}

		private bool IsStVersionMin()
		{
			return (_toyDataProvider.StVersion.Major < MIN_ST_MAJOR) ||
			       (_toyDataProvider.StVersion.Major == MIN_ST_MAJOR && _toyDataProvider.StVersion.Minor < MIN_ST_MINOR);
		}

		public override void Fetch(ClientToUse client)
		{
			_toyAdapter = LMQToyAdapterBehaviour.Instance;
			// Ends the fetch at once with a null bundle, without subscribing to the toy event, in
			// these cases: a corrupt main app, an all-zero ST version, a Nordic version below the
			// minimum unless it equals the fixed audio Nordic version, an ST version below the
			// minimum, or an unknown language.
			if (_toyDataProvider.MainAppCorrupt ||
				VersionUtils.IsSemverZero(_toyDataProvider.StVersion) ||
				(IsNordicVersionMin() && !VersionUtils.SemverEquals(_toyDataProvider.NordicVersion, new Sytavan.Platform.Semver(AUDIO_NORDIC_VERSION))) ||
				(IsStVersionMin() || _toyDataProvider.ToyLanguage == _toyDataProvider.Unknown))
			{
				FetchComplete.Raise(this, new BundleFilterEventArgs(null));
				return;
			}
				
			// Subscribed before the base fetch so the toy's reply, polled for in FilterBundle, is
			// captured; CompleteFetch removes it.
			_toyAdapter.LastAudioBlockWrittenReceived += _toyAdapter_LastAudioBlockWrittenReceived;
			base.Fetch(client);
		}

		protected override void OnContentBundleReceived(object sender, BundleEventArgs e)
		{
			_receivedBundle = e.ContentBundle;
			_binPath = Path.Combine(Application.persistentDataPath, AUDIO_FILE_NAME + ".bin");
			_zipPath = Path.Combine(Application.persistentDataPath, AUDIO_FILE_NAME + ".zip");
			UnregisterHandler();
			StartCoroutine(FilterBundle());
		}

		protected override void OnFailedManifestFetch(object sender, BundleFetchErrorEventArgs e)
		{
			ManifestFetchFailed.Raise(this, EventArgs.Empty);
		}

		public override event System.EventHandler<BundleFilterEventArgs> FetchComplete;
		public override event System.EventHandler<AssetEventArgs> FilteringExistingAsset;
		public override event System.EventHandler<System.EventArgs> ManifestFetchFailed;

		private void _toyAdapter_LastAudioBlockWrittenReceived(object sender, LastAudioBlockReceived e)
		{
			// Header holds the toy's last written block count; setting the flag ends the polling
			// loop in CollectToyHeaderAndCrc.
			_toyBlockCount = e.Header;
			_toyAudioHeaderCrc = e.CRC;
			_toyLastBlockReceived = true;
		}

		private void CompleteFetch(Bundle bundle)
		{
			if (_toyAdapter != null)
			{
				_toyAdapter.LastAudioBlockWrittenReceived -= _toyAdapter_LastAudioBlockWrittenReceived;
			}
			FetchComplete.Raise(this, new BundleFilterEventArgs(bundle));
		}

		private IEnumerator CollectToyHeaderAndCrc()
		{
			//  Request header and crc for comparison and recive event
			_toyLastBlockReceived = false;
			// Re-sends the request every two seconds, with no limit, until the reply event sets
			// the flag; uint.Parse throws if the manifest lacked a numeric LastAudioBlock value.
			while (!_toyLastBlockReceived)
			{
				_toyAdapter.RequestLastAudioBlockWritten(uint.Parse(_bundleBlockCount));
				yield return new WaitForSeconds(2);
			}
		}

		private IEnumerator FilterBundle()
		{
			// A corrupt app or unknown language reports the bundle with an empty asset list.
			if (_toyDataProvider.MainAppCorrupt || _toyDataProvider.ToyLanguage == _toyDataProvider.Unknown)
			{
				_receivedBundle.Manifest.Assets.Clear();
				CompleteFetch(_receivedBundle);
				yield break;
			}

			var toyLanguage = string.IsNullOrEmpty(_toyDataProvider.PendingLanguage) ? _toyDataProvider.ToyLanguage : _toyDataProvider.PendingLanguage;
			_bundleDir = Path.Combine(Application.persistentDataPath, BundleID);

			CollectMetaData();

			// Sent with a reused .bin or .zip image so the receiver gets the manifest's checksums,
			// version, CRC and block count together.
			_metaData = new Dictionary<string, string>
			{
				{ BIN_METADATA_KEY, _bundleBinMd5 },
				{ ZIP_METADATA_KEY, _bundleZipMd5 },
				{ VERSION_METADATA_KEY, _bundleAudioVersionString },
				{ HEADER_CRC_META_KEY, _bundleHeaderCrc },
				{ LAST_BLOCK_META_KEY, _bundleBlockCount }
			};

			// FilterBundle pauses here until the toy has reported its block count and CRC.
			yield return StartCoroutine(CollectToyHeaderAndCrc());

			//  Compare manifest crc and header and and audio header crc, for no reason to reflash audio
			if (uint.Parse(_bundleHeaderCrc) == _toyAudioHeaderCrc &&
				uint.Parse(_bundleBlockCount) == _toyBlockCount &&
				!_toyDataProvider.AudioUpdateFlagSet)
			{
				// Reached when both values match and the update flag is clear: audio on the toy is
				// current, so the pending language is cleared, the bundle's audio version is sent
				// to the toy, and the bundle is reported empty.
				_toyDataProvider.PendingLanguage = null;
				_toyAdapter.SetAudioCRC(_bundleAudioVersion);
				_receivedBundle.Manifest.Assets.Clear();
				CompleteFetch(_receivedBundle);
				yield break;
			}
			// update audio and set language to pending
			else if (uint.Parse(_bundleHeaderCrc) != _toyAudioHeaderCrc || uint.Parse(_bundleBlockCount) != _toyBlockCount)
			{
				// Only a mismatch marks the language as pending; a match with the update flag set
				// continues to the checks below without changing PendingLanguage.
				if (string.IsNullOrEmpty(_toyDataProvider.PendingLanguage))
				{
					_toyDataProvider.PendingLanguage = toyLanguage;
				}
			}

			// A local image whose lowercased MD5 equals BinMD5 is reused and the fetch completes
			// with null, while a mismatched file is deleted. The zip below follows the same rule
			// with ZipMD5, so manifest MD5 values must be lowercase hex to match.
			if (File.Exists(_binPath))
			{
				if (IOUtils.GenerateMD5HashString(_binPath).ToLower() == _bundleBinMd5)
				{
					FilteringExistingAsset.Raise(this, new AssetEventArgs(_binPath, _bundleBinMd5, _metaData));
					CompleteFetch(null);
					yield break;
				}
				else
				{
					File.Delete(_binPath);
				}
			}

			if (File.Exists(_zipPath))
			{
				if (IOUtils.GenerateMD5HashString(_zipPath).ToLower() == _bundleZipMd5)
				{
					FilteringExistingAsset.Raise(this, new AssetEventArgs(_zipPath, _bundleZipMd5, _metaData));
					CompleteFetch(null);
					yield break;
				}
				else
				{
					File.Delete(_zipPath);
				}
			}

			yield return null;

			// Starts as every file in the bundle folder; files matching a manifest asset are taken
			// out, so what remains is deleted below as stale.
			var existingAudioFiles = new List<string>();

			if (Directory.Exists(_bundleDir))
			{
				existingAudioFiles.AddRange(Directory.GetFiles(_bundleDir));
			}

			// Walks backwards so RemoveAt(i) never shifts an index still to be visited; the yield
			// per asset spreads MD5 hashing over frames.
			for (var i = _receivedBundle.Manifest.Assets.Count - 1; i >= 0; i--)
			{
				var filePath = Path.Combine(_bundleDir, _receivedBundle.Manifest.Assets[i].File);

				if (IOUtils.FileExistsMD5Check(filePath, _receivedBundle.Manifest.Assets[i].MD5))
				{
					existingAudioFiles.Remove(filePath);
					FilteringExistingAsset.Raise(this, new AssetEventArgs(_receivedBundle, _receivedBundle.Manifest.Assets[i]));
					_receivedBundle.Manifest.Assets.RemoveAt(i);
				}

				yield return null;
			}

			yield return null;

			for (var i = 0; i < existingAudioFiles.Count; i++)
			{
				File.Delete(existingAudioFiles[i]);
			}

			yield return null;
			// The manifest now holds only assets that are missing or mismatched on disk.
			CompleteFetch(_receivedBundle);
		}

		private void CollectMetaData()
		{
			_bundleAudioVersion = 0;
			_bundleZipMd5 = null;
			_bundleBinMd5 = null;
			_bundleBlockCount = null;
			_bundleHeaderCrc = null;

			for (int i = 0; i < _receivedBundle.Manifest.Assets.Count; i++)
			{
				// Scanning stops before the next asset once the version, bin MD5 and zip MD5 are
				// known, so the CRC and block count come only from assets read up to then; a later
				// key overwrites an earlier one.
				if (_bundleAudioVersion != 0 && _bundleZipMd5 != null && _bundleBinMd5 != null)
				{
					break;
				}

				for (int j = 0; j < _receivedBundle.Manifest.Assets[i].Metadata.Count; j++)
				{
					switch (_receivedBundle.Manifest.Assets[i].Metadata[j].Key)
					{
						case VERSION_METADATA_KEY:
							_bundleAudioVersionString = _receivedBundle.Manifest.Assets[i].Metadata[j].Value;
							_bundleAudioVersion = uint.Parse(_bundleAudioVersionString);
							break;
						case BIN_METADATA_KEY:
							_bundleBinMd5 = _receivedBundle.Manifest.Assets[i].Metadata[j].Value;
							break;
						case ZIP_METADATA_KEY:
							_bundleZipMd5 = _receivedBundle.Manifest.Assets[i].Metadata[j].Value;
							break;
						case HEADER_CRC_META_KEY:
							_bundleHeaderCrc = _receivedBundle.Manifest.Assets[i].Metadata[j].Value;
							break;
						case LAST_BLOCK_META_KEY:
							_bundleBlockCount = _receivedBundle.Manifest.Assets[i].Metadata[j].Value;
							break;
					}
				}
			}
		}

		private bool DoesBundleAudioBinExist()
		{
			var binPath = Path.Combine(Application.persistentDataPath, AUDIO_FILE_NAME + ".bin");
			return File.Exists(binPath) && IOUtils.GenerateMD5HashString(binPath).ToLower() == _bundleBinMd5;
		}

		private bool DoesBundleAudioZipExist()
		{
			var zipPath = Path.Combine(Application.persistentDataPath, AUDIO_FILE_NAME + ".zip");
			return File.Exists(zipPath) && IOUtils.GenerateMD5HashString(zipPath).ToLower() == _bundleZipMd5;
		}

		/// <summary>
		/// Returns the first matching metadata value, or null when the key is absent.
		/// </summary>
		private string GetAssetMetaDataValue(string key, Asset asset)
		{
			for (int i = 0; i < asset.Metadata.Count; i++)
			{
				if (asset.Metadata[i].Key == key)
				{
					return asset.Metadata[i].Value;
				}
			}

			return null;
		}

		/// <summary>
		/// True only when the bundle folder and the file exist and the file's lowercased MD5 equals
		/// assetMD5.
		/// </summary>
		private bool AudioAssetExists(string filePath, string assetMD5)
		{
			return Directory.Exists(_bundleDir) &&
				   File.Exists(filePath) &&
				   IOUtils.GenerateMD5HashString(filePath).ToLower() == assetMD5;
		}
	}
}
