/*
 * Condition with preconditions, a settable evaluator, an IsMet check and Cleanup.
 */
namespace ConditionsV2
{
	public interface ICondition
	{
		bool IsMet { get; }

		IConditionEvaluator ConditionEvaluator { set; }

		void AddPrecondition(ICondition precondition);

		void Cleanup();
	}
}
