/*
 * Active condition that registers MeetCondition with an action source and evaluates each time that
 * action fires. Cleanup removes the same method from the source.
 */
using ConditionsV2;
using UnityEngine.UI;
using Util;

namespace ModulePresentationV2
{
	public class OnActionReceived : AbstractActiveCondition
	{
		private readonly IActionListenable actionListenable;

		public OnActionReceived(IActionListenable actionListenable, int resolutionCode = 0) : base(resolutionCode)
		{
			this.actionListenable = actionListenable;
			// Registration happens in the constructor, so actions fired before construction are
			// not seen.
			actionListenable.AddActionListener (MeetCondition);
		}

		private void MeetCondition()
		{
			Evaluate ();
		}

		protected override void CleanupConditions ()
		{
			actionListenable.RemoveActionListener (MeetCondition);
		}
	}
}
