/*
 * Maps the chosen environment to a content client built with that environment's base address.
 */
using Sytavan.Platform.Content.Client;

namespace Cars.SytavanPlatform
{
	/// <summary>
	/// Which content service the app asks for bundles.
	/// </summary>
	public enum ClientToUse
	{
		Production,
		Staging
	}

	public static class ClientToUseExtensions
	{
		private const string PRODUCTION_URL = "https://content.sytavan.example";
		private const string STAGING_URL = "https://content-staging.sytavan.example";

		public static ContentClient ContentClient(this ClientToUse client)
		{
			// Any value other than Staging, Production included, gets the production address.
			return new ContentClient(client == ClientToUse.Staging ? STAGING_URL : PRODUCTION_URL);
		}
	}
}
