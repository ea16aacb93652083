/*
 * Unity component that hosts a passive condition built by a subclass, negated through
 * ReversePassiveCondition when the reverse flag is set. The condition is created on first access
 * or in Awake, then given the inspector preconditions and a new ConditionEvaluator. Its members
 * are forwarded through the ICondition interface, and the generic subclass casts Condition to T.
 */
using UnityEngine;

namespace ConditionsV2
{
    public abstract class AbstractPassiveConditionBehaviour<T> : AbstractPassiveConditionBehaviour where T : ICondition
    {
        public new T Condition
        {
            get { return (T) base.Condition; }
        }
    }
    
    public abstract class AbstractPassiveConditionBehaviour : MonoBehaviour, ICondition
    {
        [SerializeField]
        private AbstractPassiveConditionBehaviour[] _preconditions;
        [SerializeField]
        private bool _reverse;

        private ICondition _condition;

        public ICondition Condition
        {
            get
            {
                if (_condition == null)
                {
                    InitializeCondition();
                }
                return _condition;
            }
        }

        protected abstract ICondition GetCondition();

        private void Awake()
        {
            if (_condition == null)
            {
                InitializeCondition();
            }
        }

        public void AddPrecondition(ICondition precondition)
        {
            Condition.AddPrecondition(precondition);
        }

        public void Cleanup()
        {
            Condition.Cleanup();
        }

        public bool IsMet { get { return Condition.IsMet; } }

        public IConditionEvaluator ConditionEvaluator
        {
            set
            {
                Condition.ConditionEvaluator = value;
            }
        }

        public ICondition GetNewCondition()
        {
            // Builds a fresh condition on each call without caching; only InitializeCondition
            // stores the result.
            return !_reverse ? GetCondition() : new ReversePassiveCondition(GetCondition());
        }

        private void InitializeCondition()
        {
            // With reverse set, preconditions added below go into the wrapper's own list, while
            // the evaluator is passed on to the inner condition.
            _condition = GetNewCondition();
            InitializeConditionDependencies();
        }

        private void InitializeConditionDependencies()
        {
            if (_preconditions != null)
            {
                foreach (AbstractPassiveConditionBehaviour conditionBehaviour in _preconditions)
                {
                    // Accessing Condition initializes the precondition behaviour if its Awake has
                    // not yet run.
                    ICondition obj = conditionBehaviour.Condition;
                    AddPrecondition(obj);
                }
            }
            ConditionEvaluator = new ConditionEvaluator();
        }
    }
}
