/*
 * Each Download call starts a coroutine that walks every bundle's manifest assets in order and
 * streams each one through a UnityWebRequest into its file. The coroutine raises AssetDownloaded
 * and ProgressUpdated after each asset, BundleDownloaded after each bundle, and DownloadComplete
 * at the end. The first failing asset deletes its file, raises DownloadFailed and ends the
 * coroutine, so no later asset is tried.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Cars.SytavanPlatform;
using Cars.Utils;
using IO.DownloadHandlers;
using Sytavan.Platform.Content;
using UnityEngine;
using UnityEngine.Networking;

namespace Cars.ContentManagement
{
	/// <summary>
	/// Downloads every asset of the given bundles, one at a time, to persistentDataPath/bundle/file.
	/// A file whose MD5 does not match the manifest fails the download.
	/// </summary>
	public class ContentBundleDownloadBehaviour : MonoBehaviour
	{
		[SerializeField] private ClientToUse _clientToUse;

		public event EventHandler<AssetEventArgs> AssetDownloaded;
		public event EventHandler<BundleEventArgs> BundleDownloaded;
		public event EventHandler<FloatEventArgs> ProgressUpdated;
		public event EventHandler<EventArgs> DownloadComplete;
		public event EventHandler<EventArgs> DownloadFailed;

		public void Download(List<Bundle> bundles)
		{
			StartCoroutine(DownloadBundles(bundles));
		}

		private IEnumerator DownloadBundles(List<Bundle> bundles)
		{
			var client = _clientToUse.ContentClient();
			// The total is counted before any request so progress can be reported as done/total.
			// For example, bundles with 3 and 2 assets give a total of 5, and the second finished
			// asset reports 2/5 = 0.4.
			int total = 0;
			int done = 0;
			for (int i = 0; i < bundles.Count; i++)
			{
				total += bundles[i].Manifest.Assets.Count;
			}

			foreach (var bundle in bundles)
			{
				foreach (var asset in bundle.Manifest.Assets)
				{
					var data = new AssetData(bundle, asset);
					// Each asset gets its own handler with a fresh 64 KB buffer and its target
					// file path.
					var handler = new ToFileDownloadHandler(new byte[64 * 1024], data.FilePath);
					// The using block disposes the request on both paths, including the early
					// yield break.
					using (var request = new UnityWebRequest(client.AssetUrl(bundle, asset)) { downloadHandler = handler })
					{
						yield return request.SendWebRequest();
						var failed = !string.IsNullOrEmpty(request.error);
						if (failed)
						{
							handler.Cancel();
						}
						// An asset fails either on a request error (in which case the handler is
						// cancelled first) or when DoesAssetExist rejects the written file.
						if (failed || !data.DoesAssetExist())
						{
							Debug.Log("DOWNLOAD FAILED: " + data.FilePath + " " + request.error);
							File.Delete(data.FilePath);
							DownloadFailed.Raise(this, EventArgs.Empty);
							yield break;
						}
					}
					done++;
					AssetDownloaded.Raise(this, new AssetEventArgs(bundle, asset));
					// This division is reached only after done++ inside the asset loop, so total
					// is at least 1 here. With no assets at all, no progress is raised.
					ProgressUpdated.Raise(this, new FloatEventArgs((float)done / total));
				}
				BundleDownloaded.Raise(this, new BundleEventArgs(bundle));
			}
			DownloadComplete.Raise(this, EventArgs.Empty);
		}
	}
}
