/*
 * Runs bundle fetch behaviours one at a time in array order and collects the bundles that keep
 * assets after filtering. StartFetch resets the index and the result list. Each step subscribes to
 * the current behaviour and calls Fetch; when that behaviour completes, it is unsubscribed,
 * ContentBundleFetchComplete is raised, the index advances and the next one starts. After the
 * last, ContentFetchComplete delivers the collected list, and an empty array completes at once
 * with an empty list. A manifest failure only raises ContentBundleFetchFailed without advancing,
 * so the sequence stops there.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Cars.ContentManagement.Fetch.InspectorButtons;
using Cars.ConvoyCommon.Scripts.AbstractClasses;
using Cars.SytavanPlatform;

namespace Cars.ContentManagement.Fetch
{
	public class ContentBundleFetchManager : MonoBehaviour
	{
		[SerializeField] private ClientToUse _clientToUse;
		private List<AbstractBundleFetchBehaviour> _fetchBehaviours;
		private List<Sytavan.Platform.Content.Bundle> _receivedBundles;
		private int _currentFetchIndex;
		private bool _networkUnavailable;

		public event EventHandler<ContentBundleListEventArgs> ContentFetchComplete;
		public event EventHandler<System.EventArgs> ContentBundleFetchComplete;
		public event EventHandler<System.EventArgs> ContentBundleFetchFailed;

		public void StartFetch (AbstractBundleFetchBehaviour[] fetchBehaviours)
		{
			_currentFetchIndex = 0;
			_receivedBundles = new List<Sytavan.Platform.Content.Bundle> ();
			_fetchBehaviours = new List<AbstractBundleFetchBehaviour> (fetchBehaviours);
			StartNextFetchBehaviour ();
		}

		private void StartNextFetchBehaviour ()
		{
			if (_currentFetchIndex < _fetchBehaviours.Count) {
				// Subscribing before Fetch matters, because a behaviour can raise FetchComplete
				// synchronously inside Fetch, and the next fetch then starts within this call.
				RegisterFetchBehaviour (_fetchBehaviours [_currentFetchIndex]);
				_fetchBehaviours [_currentFetchIndex].Fetch (_clientToUse);
			} else {
				ContentFetchComplete.Raise (this, new ContentBundleListEventArgs (_receivedBundles));
			}
		}

		private void RegisterFetchBehaviour (AbstractBundleFetchBehaviour fetchBehaviour)
		{
			// Removing the handlers first stops them being attached twice when StartFetch runs
			// again with the same behaviour.
			UnregisterFetchBehaviour(fetchBehaviour);
			fetchBehaviour.FetchComplete += FetchBehaviour_FetchComplete;
			fetchBehaviour.ManifestFetchFailed += FetchBehaviour_ManifestFetchFailed;
		}

		private void UnregisterFetchBehaviour (AbstractBundleFetchBehaviour fetchBehaviour)
		{
			if (fetchBehaviour != null)
			{
				fetchBehaviour.FetchComplete -= FetchBehaviour_FetchComplete;
				fetchBehaviour.ManifestFetchFailed -= FetchBehaviour_ManifestFetchFailed;
			}
		}

		void FetchBehaviour_FetchComplete (object sender, BundleFilterEventArgs e)
		{
			// Null bundles and bundles filtered down to zero assets are left out of the result.
			if (e.Bundle != null && e.Bundle.Manifest.Assets.Count > 0)
			{
				_receivedBundles.Add (e.Bundle);
			}

			// The behaviour is found by the current index rather than by sender, which relies on
			// only one fetch running at a time.
			UnregisterFetchBehaviour (_fetchBehaviours [_currentFetchIndex]);
			ContentBundleFetchComplete.Raise (this, EventArgs.Empty);
			_currentFetchIndex++;

			StartNextFetchBehaviour ();
		}

		void FetchBehaviour_ManifestFetchFailed (object sender, EventArgs e)
		{
			ContentBundleFetchFailed.Raise(this, EventArgs.Empty);
		}

		private void _handler_OnFailedManifestFetch (object sender, BundleFetchErrorEventArgs e)
		{
			ContentBundleFetchFailed.Raise(this, EventArgs.Empty);
		}
	}

	public class ContentBundleListEventArgs : EventArgs
	{
		public List<Sytavan.Platform.Content.Bundle> ReceivedBundles { get; private set; }

		public ContentBundleListEventArgs (List<Sytavan.Platform.Content.Bundle> receivedBundles)
		{
			this.ReceivedBundles = receivedBundles;
		}
	}
}
