/*
 * Turns the warehouse client's PublishHandler callbacks into events. BadRequest, Failure and
 * InternalServerError each forward their message wrapped in PublishHandlerMessageEventArgs, and
 * Success raises SuccessNotification with EventArgs.Empty.
 */
using System;
using Sytavan.Platform.Warehouse.Client;

namespace Cars.SytavanPlatform
{
	public class LMQPublishHandler : PublishHandler
	{
		public event EventHandler<PublishHandlerMessageEventArgs> BadRequestNotification;
		public event EventHandler<PublishHandlerMessageEventArgs> FailureNotification;
		public event EventHandler<PublishHandlerMessageEventArgs> InternalServerErrorNotification;
		public event EventHandler<EventArgs> SuccessNotification;

		public override void BadRequest (string message)
		{
			BadRequestNotification.Raise(this, new PublishHandlerMessageEventArgs(message));
		}

		public override void Failure (string message)
		{
			FailureNotification.Raise(this, new PublishHandlerMessageEventArgs(message));
		}

		public override void InternalServerError (string message)
		{
			InternalServerErrorNotification.Raise(this, new PublishHandlerMessageEventArgs(message));
		}

		public override void Success ()
		{
			SuccessNotification.Raise(this, EventArgs.Empty);
		}
	}
}
