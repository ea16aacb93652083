/*
 * Active condition that subscribes to a presentation's Ended event when constructed. It evaluates
 * only when the ended code equals the expected code. For example, with expectedCode 2, ending with
 * code 0 is ignored and ending with 2 evaluates. CleanupConditions unsubscribes.
 */
using ConditionsV2;

namespace ModulePresentationV2
{
	public class ModulePresentationEnded : AbstractActiveCondition
	{
		private int _expectedCode;
		private ModulePresentation _presentation;
		
		public ModulePresentationEnded(ModulePresentation presentation, int expectedCode = 0, int resolutionCode = 0) : base(resolutionCode)
		{
			_presentation = presentation;
			_presentation.Ended += HandleEnded;
			_expectedCode = expectedCode;
		}
		
		private void HandleEnded(object sender, ModuleEndedEventArgs e)
		{
			if(e.ResolutionCode == _expectedCode)
				Evaluate ();
		}

		protected override void CleanupConditions ()
		{
			if(_presentation != null)
				_presentation.Ended -= HandleEnded;
		}

	}
}
