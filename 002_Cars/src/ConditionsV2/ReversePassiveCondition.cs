using System.Collections.Generic;

namespace ConditionsV2
{
    /// <summary>
    /// Negates the wrapped condition's IsMet, so a met condition reads as not met, and hands the
    /// evaluator on to it.
    /// </summary>
    public class ReversePassiveCondition : ICondition
    {
        private ICondition _condition;
        private readonly List<ICondition> _preconditions = new List<ICondition>();

        public ReversePassiveCondition(ICondition condition)
        {
            _condition = condition;
        }

        public bool IsMet
        {
            get
            {
                return !_condition.IsMet;
            }
        }

        public IConditionEvaluator ConditionEvaluator { set { _condition.ConditionEvaluator = value; } }

        /// <summary>
        /// These preconditions are only cleaned up; IsMet ignores them.
        /// </summary>
        public void AddPrecondition(ICondition precondition)
        {
            _preconditions.Add(precondition);
        }

        public void Cleanup()
        {
            // This wrapper's own preconditions are cleaned up first, then the wrapped condition.
            foreach (ICondition condition in _preconditions)
            {
                condition.Cleanup();
            }
            _condition.Cleanup();
        }
    }
}
