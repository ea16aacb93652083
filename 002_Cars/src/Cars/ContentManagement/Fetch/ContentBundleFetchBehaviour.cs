/*
 * Fetches a bundle whose ID is set in the inspector. When the manifest arrives it unregisters the
 * handler. Then, one asset per frame from the end of the list, it removes every asset already
 * stored under persistentDataPath/BundleID with a matching MD5, raising FilteringExistingAsset for
 * each. Finally it raises FetchComplete with whatever is left.
 */
using System.Collections;
using System.IO;
using Cars.ConvoyCommon.Scripts.IO.Utils;
using UnityEngine;
using Cars.ContentManagement.Fetch.InspectorButtons;
using Cars.ConvoyCommon.Scripts.AbstractClasses;
using Cars.Misc;
using Cars.SytavanPlatform;
using System;

namespace Cars.ContentManagement.Fetch
{
	public class ContentBundleFetchBehaviour : AbstractBundleFetchBehaviour
	{
		[SerializeField] private string _bundleId;
		private Sytavan.Platform.Content.Bundle _receivedBundle;

		public override event EventHandler<BundleFilterEventArgs> FetchComplete;
		public override event EventHandler<System.EventArgs> ManifestFetchFailed;
		public override event EventHandler<AssetEventArgs> FilteringExistingAsset;

		public override string BundleID
		{
			get { return _bundleId; }
		}
		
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

		private IEnumerator FilterBundle ()
		{
			// Iterating backwards keeps RemoveAt from skipping the asset that would otherwise
			// shift into the removed slot.
			for (var i = _receivedBundle.Manifest.Assets.Count - 1; i >= 0; i--)
			{
				if (DoesAssetExist(_receivedBundle.Manifest.Assets[i]))
				{
					FilteringExistingAsset.Raise(this, new AssetEventArgs(_receivedBundle, _receivedBundle.Manifest.Assets[i]));
					_receivedBundle.Manifest.Assets.RemoveAt(i);
				}
				yield return null;
			}
			FetchComplete.Raise(this, new BundleFilterEventArgs(_receivedBundle));
		}

		private bool DoesAssetExist (Sytavan.Platform.Content.Asset asset)
		{
			var bundleDir = Path.Combine (Application.persistentDataPath, BundleID);
			var file = Path.Combine (bundleDir, asset.File);

			// There is no separate check for the asset's subfolder here; File.Exists on the full
			// path covers it.
			return Directory.Exists (bundleDir) && File.Exists (file) && IOUtils.CheckFileMD5 (file, asset.MD5);
		}
	}
}
