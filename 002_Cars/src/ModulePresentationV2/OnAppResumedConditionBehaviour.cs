/*
 * Scene component that builds an OnAppResumed condition from the assigned lifecycle monitor
 * behaviour.
 */
using ConditionsV2;
using UnityEngine;

namespace ModulePresentationV2
{
	public class OnAppResumedConditionBehaviour : AbstractActiveConditionBehaviour<OnAppResumed>
	{
		[SerializeField] private AbstractBackgroundedMonitorBehaviour _lifecycleMonitor;

		protected override IActiveCondition GetCondition()
		{
			return new OnAppResumed (_lifecycleMonitor);
		}
	}
}
