/*
 * Scene component that builds an OnAppResumedManually condition from the assigned lifecycle
 * monitor behaviour.
 */
using ConditionsV2;
using UnityEngine;

namespace ModulePresentationV2
{
	public class OnAppResumedManuallyConditionBehaviour : AbstractActiveConditionBehaviour<OnAppResumedManually>
	{
		[SerializeField] private AbstractBackgroundedMonitorBehaviour _lifecycleMonitor;

		protected override IActiveCondition GetCondition()
		{
			return new OnAppResumedManually (_lifecycleMonitor);
		}
	}
}
