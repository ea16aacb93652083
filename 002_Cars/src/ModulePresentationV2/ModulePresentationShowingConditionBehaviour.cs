/*
 * Scene component that produces a ModulePresentationShowing condition for the assigned behaviour's
 * presentation. Reading that property creates the presentation if needed.
 */
using ConditionsV2;
using UnityEngine;

namespace ModulePresentationV2
{
	public class ModulePresentationShowingConditionBehaviour : AbstractPassiveConditionBehaviour<ModulePresentationShowing>
	{
		[SerializeField] ModulePresentationBehaviour _presentation;

		protected override ICondition GetCondition()
		{
			return new ModulePresentationShowing (_presentation.ModulePresentation);
		}
	}
}
