/*
 * Passive condition whose IsMet reads the presentation's IsShowing on each query. It holds no
 * subscriptions, so its cleanup does nothing.
 */
using ConditionsV2;

namespace ModulePresentationV2
{
	public class ModulePresentationShowing : AbstractCondition
	{
		ModulePresentation _presentation;

		public ModulePresentationShowing(ModulePresentation modulePresentation)
		{
			_presentation = modulePresentation;
		}

		protected override void CleanupConditions ()
		{
		}
		
		public override bool IsMet
		{
			get
			{
				return _presentation.IsShowing;
			}
		}
	}
}
