/*
 * Base condition that stores preconditions and an evaluator; subclasses supply IsMet and their own
 * cleanup.
 */
using System.Collections.Generic;

namespace ConditionsV2
{
    public abstract class AbstractCondition : ICondition
    {
        protected AbstractCondition()
        {
        }

        protected int PreconditionCount { get { return _preconditions.Count; } }

        /// <summary>
        /// Combines the preconditions through the assigned evaluator, which must be set before this
        /// is read.
        /// </summary>
        protected bool PreconditionsAreMet { get { return _conditionEvaluator.AreConditionsMet(_preconditions); } }

        private readonly List<ICondition> _preconditions = new List<ICondition>();
        private IConditionEvaluator _conditionEvaluator;

        public abstract bool IsMet { get; }

        public IConditionEvaluator ConditionEvaluator { set { _conditionEvaluator = value; } }

        public void AddPrecondition(ICondition precondition)
        {
            _preconditions.Add(precondition);
        }

        public void Cleanup()
        {
            // Preconditions are cleaned up first, then the subclass releases its own resources
            // through CleanupConditions.
            foreach (ICondition condition in _preconditions)
            {
                condition.Cleanup();
            }
            CleanupConditions();
        }

        protected abstract void CleanupConditions();
    }
}
