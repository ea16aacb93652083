/*
 * Scene component that builds a ModulePresentationEnded condition for the assigned presentation.
 * The condition is met when that presentation ends with the resolution chosen in the Inspector,
 * compared as its int value.
 */
using ConditionsV2;
using UnityEngine;

namespace ModulePresentationV2
{
	public class ModuleEndedConditionBehaviour : AbstractActiveConditionBehaviour<ModulePresentationEnded>
	{
		[SerializeField]
		ModulePresentationBehaviour _modulePresentation;
		[SerializeField]
		ConditionResolution _expectedResolution;
		protected override IActiveCondition GetCondition()
		{
			return new ModulePresentationEnded(_modulePresentation.ModulePresentation,(int)_expectedResolution);
		}
	}
}
