/*
 * Active condition that evaluates each time the lifecycle monitor raises Backgrounded. It
 * subscribes when constructed and detaches in CleanupConditions.
 */
using System;
using ConditionsV2;

namespace ModulePresentationV2
{
	public class OnAppBackgrounded : AbstractActiveCondition
	{
		IBackgroundedMonitor _lifecycleMonitor;

		public OnAppBackgrounded (IBackgroundedMonitor lifecycleMonitor, int resolutionCode = 0) : base (resolutionCode)
		{
			_lifecycleMonitor = lifecycleMonitor;
			_lifecycleMonitor.Backgrounded += HandleBackgrounded;
		}

		private void HandleBackgrounded (object sender, EventArgs e)
		{
			Evaluate ();
		}

		protected override void CleanupConditions ()
		{
			// The check lets cleanup run even when no monitor was stored.
			if (_lifecycleMonitor != null) {
				_lifecycleMonitor.Backgrounded -= HandleBackgrounded;
			}
		}
	}
}
