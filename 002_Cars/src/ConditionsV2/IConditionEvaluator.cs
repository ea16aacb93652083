/*
 * Decides whether a whole list of conditions is met and returns one bool.
 */
using System.Collections.Generic;

namespace ConditionsV2
{
	public interface IConditionEvaluator
	{
		bool AreConditionsMet (List<ICondition> conditions);
	}
}
