/*
 * Holds the texts, app id, minimum launch count and hours between prompts for an iOS rate-me
 * prompt exposed through IShowable.
 */
using UnityEngine;

namespace RateMeDialog
{
	public class IosRateMeDialogShowable : IShowable
	{
		public string Title { get; set; }
		public string Message { get; set; }
		public string AppId { get; set; }
		public string YesButtonString { get; set; }
		public string NoButtonString { get; set; }
		public string RemindButtonString { get; set; }
		public int MinimumLaunchCount { get; set; }
		public float HoursBetweenPrompts { get; set; }

		public void Show()
		{
		}
	}
}
