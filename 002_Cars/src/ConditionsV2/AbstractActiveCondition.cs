/*
 * Raises Met with its resolution code when a subclass calls Evaluate while preconditions hold;
 * IsMet turns true on the first evaluation, whether or not Met was raised.
 */
using System;

namespace ConditionsV2
{
    public abstract class AbstractActiveCondition : AbstractCondition, IActiveCondition
    {
        protected AbstractActiveCondition(int resolutionCode)
        {
            ResolutionCode = resolutionCode;
        }

        public int ResolutionCode { get; set; }

        public event EventHandler<ConditionMetEventArgs> Met;

        private bool _isMet;

        public override bool IsMet
        {
            get
            {
                return _isMet;
            }
        }

        protected void Evaluate()
        {
            // Needs ConditionEvaluator assigned before Evaluate runs, since the precondition check
            // goes through it.
            if (PreconditionsAreMet)
            {
                if (Met != null)
                {
                    Met(this, new ConditionMetEventArgs { ResolutionCode = ResolutionCode });
                }
            }
            _isMet = true;
        }
    }
}
