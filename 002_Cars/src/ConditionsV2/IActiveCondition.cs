/*
 * A condition that raises Met and carries an integer ResolutionCode.
 */
using System;

namespace ConditionsV2
{
	public interface IActiveCondition : ICondition
	{
		int ResolutionCode { get; set; }

		event EventHandler<ConditionMetEventArgs> Met;
	}
}
