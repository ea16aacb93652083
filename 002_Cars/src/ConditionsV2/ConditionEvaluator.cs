using System.Collections.Generic;

namespace ConditionsV2
{
    public class ConditionEvaluator : IConditionEvaluator
    {
        /// <summary>
        /// Met when any listed condition is met, and a null or empty list counts as met. For
        /// example, [false, true] gives true and [false, false] gives false.
        /// </summary>
        public bool AreConditionsMet(List<ICondition> conditions)
        {
            if (conditions != null && conditions.Count > 0)
            {
                foreach (ICondition precondition in conditions)
                {
                    if (precondition.IsMet)
                    {
                        return true;
                    }
                }
                return false;
            }
            return true;
        }
    }
}
