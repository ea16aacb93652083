/*
 * Shows a rate-me alert unless the details provider says the user already rated or declined. The
 * constructor subscribes to the alertable's events for this object's lifetime, and each response
 * is stored on the provider, so later Show calls skip the alert.
 */
using UnityEngine;

namespace RateMeDialog
{
	public class AndroidRateMeDialogShowable : IShowable
	{
		private IRateMeAlertable _alertable;
		private IRateMeDetailsProvider _detailsProvider;

		public AndroidRateMeDialogShowable(IRateMeAlertable alertable, IRateMeDetailsProvider detailsProvider)
		{
			_alertable = alertable;
			_detailsProvider = detailsProvider;
			_alertable.Declined += Alertable_Declined;
			_alertable.Rated += Alertable_Rated;
		}

		void Alertable_Rated (object sender, System.EventArgs e)
		{
			_detailsProvider.HasRated = true;
		}

		void Alertable_Declined (object sender, System.EventArgs e)
		{
			_detailsProvider.HasDeclined = true;
		}

		public void Show()
		{
			if (!_detailsProvider.HasDeclined && !_detailsProvider.HasRated)
				_alertable.Alert ();
		}
	}
}
