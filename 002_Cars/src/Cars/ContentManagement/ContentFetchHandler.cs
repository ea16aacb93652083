/*
 * Adapts the content client's fetch callbacks into two .NET events. Success raises
 * OnContentBundleReceived with the bundle wrapped in BundleEventArgs. Each of the four failure
 * callbacks raises OnFailedManifestFetch with a BundleFetchErrorEventArgs that carries its own
 * FetchFailureType and the server message.
 */
using System;
using Cars.ContentManagement.Fetch;
using Sytavan.Platform.Content.Client;
using UnityEngine;
using UnityEngine.UI;

namespace Cars.ContentManagement
{
	public class ContentFetchHandler : FetchHandler
	{
		public event EventHandler<BundleEventArgs> OnContentBundleReceived;
		/// <summary>
		/// All four failure overrides raise this one event, so subscribers tell the cases apart by
		/// FailureType rather than by separate events.
		/// </summary>
		public event EventHandler<BundleFetchErrorEventArgs> OnFailedManifestFetch;
		
		public override void BadRequest (string message)
		{
			OnFailedManifestFetch.Raise(this, new BundleFetchErrorEventArgs(FetchFailureType.BadRequest, message));
		}

		public override void Failure (string message)
		{
			OnFailedManifestFetch.Raise(this, new BundleFetchErrorEventArgs(FetchFailureType.Failure, message));
		}

		public override void InternalServerError (string message)
		{
			OnFailedManifestFetch.Raise(this, new BundleFetchErrorEventArgs(FetchFailureType.InternalServerError, message));
		}

		public override void NotFound (string message)
		{
			OnFailedManifestFetch.Raise(this, new BundleFetchErrorEventArgs(FetchFailureType.NotFound, message ));
		}

		public override void Success (Sytavan.Platform.Content.Bundle bundle)
		{
			OnContentBundleReceived.Raise(this, new BundleEventArgs(bundle));
		}
	}

	public class BundleEventArgs : EventArgs
	{
		private Sytavan.Platform.Content.Bundle _contentBundle;

		public BundleEventArgs(Sytavan.Platform.Content.Bundle bundle)
		{
			this._contentBundle = bundle;
		}
		/// <summary>
		/// The setter is public, and every subscriber gets the same args object, so a listener that
		/// replaces the bundle changes what later listeners see.
		/// </summary>
		public Sytavan.Platform.Content.Bundle ContentBundle
		{
			get { return this._contentBundle; }
			set { this._contentBundle = value; }
		}
	}

	public class BundleFetchErrorEventArgs : EventArgs
	{
		public FetchFailureType FailureType { get; set; }
		public string Message { get; set; }

		public BundleFetchErrorEventArgs( FetchFailureType type, string message )
		{
			this.FailureType = type;
			this.Message = message;
		}
	}
}
