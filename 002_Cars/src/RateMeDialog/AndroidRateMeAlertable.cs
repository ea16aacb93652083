/*
 * Holds the text for a rate-me prompt and exposes Declined and Rated events. The private handlers
 * raise the matching event through null-conditional invocation, so a raise with no subscribers
 * does nothing, and then call UnregisterEvents.
 */
using System;
using Cars.Configuration;
using Cars.Persistence.Entities.ControlEntity.Preferences;

namespace RateMeDialog
{
	public class AndroidRateMeAlertable : IRateMeAlertable
	{
		public event EventHandler<EventArgs> Declined;
		public event EventHandler<EventArgs> Rated;

		public string Title { get; set; }
		public string Message { get; set; }
		public string RemindButtonString { get; set; }
		public string NoButtonString { get; set; }
		public string YesButtonString { get; set; }
		
		public void Alert()
		{
			RegisterEvents();
		}

		private void RegisterEvents()
		{
		}

		private void EtceteraAndroidManager_askForReviewDontAskAgainEvent ()
		{
			Declined?.Invoke (this, EventArgs.Empty);
			UnregisterEvents ();
		}

		private void UnregisterEvents()
		{
		}

		private void EtceteraAndroidManager_askForReviewWillOpenMarketEvent ()
		{
			Rated?.Invoke (this, EventArgs.Empty);
			UnregisterEvents ();
		}
	}
}
