/*
 * Base class for fetchers of a single bundle's manifest. Fetch replaces any previous handler with
 * a fresh ContentFetchHandler wired to the two abstract callbacks, then asks the chosen client to
 * fetch BundleID. Subclasses decide what to do with the result and raise the abstract events. The
 * static helpers read an asset's language and animation version out of its metadata.
 */
using System;
using Cars.SytavanPlatform;
using Sytavan.Platform.Content;
using UnityEngine;

namespace Cars.ContentManagement.Fetch
{
	/// <summary>
	/// Fetches the manifest of one bundle from the content service; subclasses filter it and
	/// report what is left to download.
	/// </summary>
	public abstract class AbstractBundleFetchBehaviour : MonoBehaviour
	{
		private const string LANGUAGE_META_KEY = "Language";
		private const string ANIMATION_VERSION_META_KEY = "Animation Version";

		private ContentFetchHandler _handler;

		public abstract string BundleID { get; }

		public abstract event EventHandler<BundleFilterEventArgs> FetchComplete;
		public abstract event EventHandler<EventArgs> ManifestFetchFailed;
		public abstract event EventHandler<AssetEventArgs> FilteringExistingAsset;

		public virtual void Fetch(ClientToUse client)
		{
			// Detaching the old handler first stops an earlier, still-pending fetch from
			// delivering results to this object after a new Fetch begins.
			UnregisterHandler();
			_handler = new ContentFetchHandler();
			_handler.OnContentBundleReceived += OnContentBundleReceived;
			_handler.OnFailedManifestFetch += OnFailedManifestFetch;
			client.ContentClient().FetchBundle(BundleID, _handler);
		}

		protected abstract void OnContentBundleReceived(object sender, BundleEventArgs e);

		protected abstract void OnFailedManifestFetch(object sender, BundleFetchErrorEventArgs e);

		/// <summary>
		/// This is protected so subclasses can detach once they have handled a result.
		/// </summary>
		protected void UnregisterHandler()
		{
			if (_handler != null)
			{
				_handler.OnContentBundleReceived -= OnContentBundleReceived;
				_handler.OnFailedManifestFetch -= OnFailedManifestFetch;
				_handler = null;
			}
		}

		public static string GetAssetLanguage(Asset asset)
		{
			return MetadataValue(asset, LANGUAGE_META_KEY);
		}

		/// <summary>
		/// Returns whatever is stored under the animation version key, and null when the key is
		/// absent.
		/// </summary>
		public static string GetAssetAnimCRC(Asset asset)
		{
			return MetadataValue(asset, ANIMATION_VERSION_META_KEY);
		}

		private static string MetadataValue(Asset asset, string key)
		{
			// A linear scan where the first matching key wins if a key repeats. A missing key
			// returns null, so callers must handle null.
			for (int i = 0; i < asset.Metadata.Count; i++)
			{
				if (asset.Metadata[i].Key == key)
				{
					return asset.Metadata[i].Value;
				}
			}
			return null;
		}
	}
}
