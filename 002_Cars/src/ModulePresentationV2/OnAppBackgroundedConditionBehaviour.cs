/*
 * Scene component that builds an OnAppBackgrounded condition from the assigned lifecycle monitor
 * behaviour, with resolution code 0.
 */
using ConditionsV2;
using UnityEngine;

namespace ModulePresentationV2
{
	public class OnAppBackgroundedConditionBehaviour : AbstractActiveConditionBehaviour<OnAppBackgrounded>
	{
		[SerializeField] private AbstractBackgroundedMonitorBehaviour _lifecycleMonitor;
		
		protected override IActiveCondition GetCondition()
		{
			return new OnAppBackgrounded (_lifecycleMonitor);
		}
		
	}
}
