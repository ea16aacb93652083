/*
 * Active condition that evaluates only on the lifecycle monitor's ManuallyUnBackgrounded event,
 * not on UnBackgrounded. It subscribes in the constructor and unsubscribes in CleanupConditions.
 */
using System;
using ConditionsV2;

namespace ModulePresentationV2
{
	public class OnAppResumedManually : AbstractActiveCondition
	{
		IBackgroundedMonitor _lifecycleMonitor;

		public OnAppResumedManually (IBackgroundedMonitor lifecycleMonitor, int resolutionCode = 0) : base (resolutionCode)
		{
			_lifecycleMonitor = lifecycleMonitor;
			_lifecycleMonitor.ManuallyUnBackgrounded += HandleManuallyUnBackgrounded;
		}

		private void HandleManuallyUnBackgrounded (object sender, EventArgs e)
		{
			Evaluate ();
		}

		protected override void CleanupConditions ()
		{
			if (_lifecycleMonitor != null) {
				_lifecycleMonitor.ManuallyUnBackgrounded -= HandleManuallyUnBackgrounded;
			}
		}
	}
}
