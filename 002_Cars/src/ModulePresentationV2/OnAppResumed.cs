/*
 * Active condition that evaluates on the lifecycle monitor's UnBackgrounded event. It does not
 * listen to ManuallyUnBackgrounded, which OnAppResumedManually handles. It subscribes when
 * constructed and detaches in CleanupConditions.
 */
using System;
using ConditionsV2;

namespace ModulePresentationV2
{
	public class OnAppResumed : AbstractActiveCondition
	{
		private IBackgroundedMonitor _lifecycleMonitor;
		
		public OnAppResumed (IBackgroundedMonitor lifecycleMonitor, int resolutionCode = 0) : base (resolutionCode)
		{
			_lifecycleMonitor = lifecycleMonitor;
			_lifecycleMonitor.UnBackgrounded += HandleUnBackgrounded;
		}
		
		private void HandleUnBackgrounded (object sender, EventArgs e)
		{
			Evaluate ();
		}
		
		protected override void CleanupConditions ()
		{
			if (_lifecycleMonitor != null) {
				_lifecycleMonitor.UnBackgrounded -= HandleUnBackgrounded;
			}
		}
	}
}
