/*
 * Trims the animation bundle's manifest to the assets the device still has to download, and
 * deletes local files for other languages along the way. Fetch skips the network when toy data
 * reports a corrupt main app or a zero ST version, and completes with a null bundle. Otherwise the
 * base fetch runs, and OnContentBundleReceived stores the bundle, unregisters the handler and
 * starts FilterBundle. That coroutine edits the stored manifest in place and ends by raising
 * FetchComplete with the trimmed bundle.
 */
using System;
using System.Collections;
using System.IO;
using Cars.ContentManagement.Fetch.InspectorButtons;
using Cars.ConvoyCommon.Scripts.IO.Utils;
using Cars.ConvoyCommon.Scripts.Version;
using Cars.Misc;
using Cars.SytavanPlatform;
using Cars.ToyData;
using UnityEngine;

namespace Cars.ContentManagement.Fetch
{
	public class AnimationBundleFetchBehaviour : AbstractBundleFetchBehaviour
	{
		[SerializeField] private ToyDataVersionProviderBehaviourContainer _toyDataProvider;

		private Sytavan.Platform.Content.Bundle _receivedBundle;

		public override string BundleID
		{
			get { return "LMQ_Animation"; }	
		}

		public override event EventHandler<BundleFilterEventArgs> FetchComplete;
		public override event EventHandler<System.EventArgs> ManifestFetchFailed;
		public override event EventHandler<AssetEventArgs> FilteringExistingAsset;
		
		protected override void OnContentBundleReceived (object sender, BundleEventArgs e)
		{
			_receivedBundle = e.ContentBundle;

			UnregisterHandler();
			
			StartCoroutine (FilterBundle ());
		}

		protected override void OnFailedManifestFetch (object sender, BundleFetchErrorEventArgs e)
		{
			ManifestFetchFailed.Raise(this, System.EventArgs.Empty);
		}

		public override void Fetch (ClientToUse client)
		{
			if (_toyDataProvider.MainAppCorrupt || VersionUtils.IsSemverZero(_toyDataProvider.StVersion))
			{
				// This is raised synchronously inside Fetch, so listeners see completion before
				// Fetch returns.
				FetchComplete.Raise(this, new BundleFilterEventArgs(null));
			}
			else
			{
				base.Fetch(client);
			}
		}

		private IEnumerator FilterBundle ()
		{
			// A pending animation or audio update, or a pending language change, keeps
			// target-language assets even when their CRC matches the toy's animation version.
			bool updateFlagsSet = (_toyDataProvider.AnimationUpdateFlagSet || _toyDataProvider.AudioUpdateFlagSet || !string.IsNullOrEmpty(_toyDataProvider.PendingLanguage));
			string toyLanguage = (!string.IsNullOrEmpty(_toyDataProvider.PendingLanguage)) ? _toyDataProvider.PendingLanguage : _toyDataProvider.ToyLanguage;

			// The loop walks backwards so RemoveAt never shifts an index not yet visited. With
			// three assets, removing index 2 leaves indices 0 and 1 in place for the next steps.
			// Each step yields one frame.
			for (var i = _receivedBundle.Manifest.Assets.Count - 1; i >= 0; i--)
			{
				string assetLanguage = GetAssetLanguage(_receivedBundle.Manifest.Assets[i]);
				// Assets without a language tag are kept for every language. They are dropped,
				// with FilteringExistingAsset raised, only when already on disk with a matching
				// MD5.
				if (string.IsNullOrEmpty(assetLanguage))
				{
					if (DoesAssetExist(_receivedBundle.Manifest.Assets[i]))
					{
						FilteringExistingAsset.Raise(this, new AssetEventArgs(_receivedBundle, _receivedBundle.Manifest.Assets[i]));
						_receivedBundle.Manifest.Assets.RemoveAt(i);
					}
					yield return null;
					continue;
				}

				if (toyLanguage != assetLanguage)
				{
					DeleteAssetIfExists(_receivedBundle.Manifest.Assets[i]);
					_receivedBundle.Manifest.Assets.RemoveAt(i);
					yield return null;
					continue;
				}
				
				if (DoesAssetExist(_receivedBundle.Manifest.Assets[i]))
				{
					FilteringExistingAsset.Raise(this, new AssetEventArgs(_receivedBundle, _receivedBundle.Manifest.Assets[i]));
					_receivedBundle.Manifest.Assets.RemoveAt(i);
					yield return null;
					continue;
				}

				// uint.Parse throws on a null or non-numeric CRC string, which ends the coroutine
				// before FetchComplete is raised.
				var assetCRC = uint.Parse(AbstractBundleFetchBehaviour.GetAssetAnimCRC(_receivedBundle.Manifest.Assets[i]));
				// With no update pending, an asset whose CRC equals the version the toy reports is
				// dropped without raising FilteringExistingAsset.
				if (!updateFlagsSet && assetCRC == _toyDataProvider.AnimationVersion)
				{
					_receivedBundle.Manifest.Assets.RemoveAt(i);
				}
				yield return null;
			}

			FetchComplete.Raise(this, new BundleFilterEventArgs(_receivedBundle));
		}

		private bool DoesAssetExist(Sytavan.Platform.Content.Asset asset)
		{
			var bundleDir = Path.Combine (Application.persistentDataPath, BundleID);
			var directory = Path.Combine(bundleDir, Path.GetDirectoryName(asset.File));
			var file = Path.Combine(bundleDir, asset.File);

			// True only if the bundle folder, the asset's subfolder and the file all exist under
			// persistentDataPath/BundleID and the file's MD5 matches the manifest.
			return Directory.Exists(bundleDir) && Directory.Exists(directory) && File.Exists(file) && IOUtils.CheckFileMD5(file, asset.MD5);
		}

		/// <summary>
		/// Deletes every file in the asset's directory and then the directory itself when it is left
		/// empty, not just the one file; subfolders are not removed.
		/// </summary>
		private void DeleteAssetIfExists(Sytavan.Platform.Content.Asset asset)
		{
			var bundleDir = Path.Combine (Application.persistentDataPath, BundleID);
			var directory = Path.Combine(bundleDir, Path.GetDirectoryName(asset.File));
			var file = Path.Combine(bundleDir, asset.File);

			// If either folder is missing, nothing is deleted.
			if ( Directory.Exists(bundleDir) && Directory.Exists(directory) )
			{
				var animFiles = Directory.GetFiles(directory);
				if ( animFiles != null )
				{
					for ( var i=0; i<animFiles.Length; i++ )
					{
						File.Delete(animFiles[i]);
					}
				}
				if ( Directory.GetFileSystemEntries(directory).Length == 0 )
				{
					Directory.Delete(directory);
				}
			}
		}
	}
}
