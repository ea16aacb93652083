/*
 * Scene component that wraps a StartManuallyCondition. StartCondition evaluates it through the
 * base class's Condition.
 */
using ConditionsV2;
using UnityEngine;

namespace ModulePresentationV2
{
	public class StartManuallyConditionBehaviour : AbstractActiveConditionBehaviour<StartManuallyCondition>
	{
		protected override IActiveCondition GetCondition()
		{
			return new StartManuallyCondition ();
		}

		public void StartCondition()
		{
			Condition.Start ();
		}
	}
}
