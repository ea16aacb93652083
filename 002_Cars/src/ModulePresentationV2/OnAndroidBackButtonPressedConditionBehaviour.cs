/*
 * Scene component that builds an OnActionReceived condition on the instance from
 * LazySingletonBehaviour<BackButtonPressedBehaviour>.
 */
using ConditionsV2;
using Behaviours;
namespace ModulePresentationV2
{
	public class OnAndroidBackButtonPressedConditionBehaviour : AbstractActiveConditionBehaviour<OnActionReceived>
	{
		protected override IActiveCondition GetCondition()
		{
			return new OnActionReceived (LazySingletonBehaviour<BackButtonPressedBehaviour>.Instance);
		}
	}
}
