using System;
using Sytavan.Platform.Content;

namespace Cars.ContentManagement.Fetch
{
	/// <summary>
	/// A fetched bundle with only the assets still to download; null when nothing was fetched.
	/// </summary>
	public class BundleFilterEventArgs : EventArgs
	{
		public BundleFilterEventArgs(Bundle bundle)
		{
			Bundle = bundle;
		}

		public Bundle Bundle { get; private set; }
	}
}
