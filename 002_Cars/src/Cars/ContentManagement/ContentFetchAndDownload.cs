/*
 * Runs one fetch-then-download pass. FetchAndDownload subscribes to the fetch manager and the
 * downloader and then starts the fetch. The fetch manager's completion hands its bundles to the
 * downloader, and the pass ends in Finish, which unsubscribes and then raises Completed or
 * NetworkError. Download progress is passed straight through. Subscriptions last only for the
 * duration of one pass, so events raised by either component outside a pass are not forwarded.
 */
using System;
using System.Collections;
using Cars.ContentManagement.Fetch;
using Cars.Utils;
using UnityEngine;

namespace Cars.ContentManagement
{
	/// <summary>
	/// Fetches the manifests of the bundles, then downloads what the fetchers left. A failed
	/// manifest or download is a network error.
	/// </summary>
	public class ContentFetchAndDownload : MonoBehaviour
	{
		[SerializeField] private ContentBundleFetchManager _fetchManager;
		[SerializeField] private AbstractBundleFetchBehaviour[] _fetchBehaviours;
		[SerializeField] private ContentBundleDownloadBehaviour _downloader;

		public event EventHandler<EventArgs> FetchStarted;
		public event EventHandler<EventArgs> DownloadStarted;
		public event EventHandler<FloatEventArgs> DownloadProgressUpdated;
		public event EventHandler<EventArgs> Completed;
		public event EventHandler<EventArgs> NetworkError;

		public void FetchAndDownload()
		{
			// Subscribing comes before StartFetch so that a result raised from within StartFetch
			// is still heard.
			Subscribe();
			FetchStarted.Raise(this, EventArgs.Empty);
			_fetchManager.StartFetch(_fetchBehaviours);
		}

		/// <summary>
		/// Fetches again once the device is online.
		/// </summary>
		public void FetchWhenNetworkEnabled()
		{
			StartCoroutine(WaitForNetwork());
		}

		private IEnumerator WaitForNetwork()
		{
			// WaitUntil checks reachability each frame and then starts a complete new pass.
			yield return new WaitUntil(() => Application.internetReachability != NetworkReachability.NotReachable);
			FetchAndDownload();
		}

		private void _fetchManager_ContentFetchComplete(object sender, ContentBundleListEventArgs e)
		{
			// An empty bundle list skips the downloader entirely and completes straight away.
			if (e.ReceivedBundles.Count == 0)
			{
				Finish(Completed);
				return;
			}
			DownloadStarted.Raise(this, EventArgs.Empty);
			_downloader.Download(e.ReceivedBundles);
		}

		private void _downloader_ProgressUpdated(object sender, FloatEventArgs e)
		{
			DownloadProgressUpdated.Raise(this, e);
		}

		private void _downloader_DownloadComplete(object sender, EventArgs e)
		{
			Finish(Completed);
		}

		/// <summary>
		/// This one handler serves both the fetch manager's failure and the downloader's failure,
		/// so either one ends the pass as a network error.
		/// </summary>
		private void Failed(object sender, EventArgs e)
		{
			Finish(NetworkError);
		}

		private void Finish(EventHandler<EventArgs> outcome)
		{
			// Unsubscribing before raising matters. A listener that starts a new pass from
			// Completed or NetworkError then keeps its fresh subscriptions; if the order were
			// reversed, they would be removed right after.
			Unsubscribe();
			outcome.Raise(this, EventArgs.Empty);
		}

		private void Subscribe()
		{
			// Clearing first means repeated FetchAndDownload calls never attach a handler twice.
			// Removing a handler that is not attached does nothing.
			Unsubscribe();
			_fetchManager.ContentFetchComplete += _fetchManager_ContentFetchComplete;
			_fetchManager.ContentBundleFetchFailed += Failed;
			_downloader.ProgressUpdated += _downloader_ProgressUpdated;
			_downloader.DownloadComplete += _downloader_DownloadComplete;
			_downloader.DownloadFailed += Failed;
		}

		private void Unsubscribe()
		{
			if (_fetchManager != null)
			{
				_fetchManager.ContentFetchComplete -= _fetchManager_ContentFetchComplete;
				_fetchManager.ContentBundleFetchFailed -= Failed;
			}
			if (_downloader != null)
			{
				_downloader.ProgressUpdated -= _downloader_ProgressUpdated;
				_downloader.DownloadComplete -= _downloader_DownloadComplete;
				_downloader.DownloadFailed -= Failed;
			}
		}

		private void OnDestroy()
		{
			Unsubscribe();
		}
	}
}
