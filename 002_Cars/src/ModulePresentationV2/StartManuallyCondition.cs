/*
 * Active condition with no event source: it evaluates only when Start is called explicitly.
 */
using ConditionsV2;

namespace ModulePresentationV2
{
	public class StartManuallyCondition : AbstractActiveCondition
	{
		public StartManuallyCondition (int resolutionCode = 0) : base (resolutionCode)
		{
		}

		public void Start()
		{
			Evaluate ();
		}

		protected override void CleanupConditions ()
		{
		}
	}
}
