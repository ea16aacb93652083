/*
 * Unity component that hosts an active condition built by a subclass and forwards the condition
 * interface to it. The condition is created on first access or in Awake, whichever comes first. It
 * then receives the inspector preconditions, the serialized resolution as its code and a new
 * ConditionEvaluator. The generic subclass only casts Condition to T, and destroying the component
 * cleans up the condition and its preconditions.
 */
using System;
using UnityEngine;

namespace ConditionsV2
{
    public abstract class AbstractActiveConditionBehaviour<T> : AbstractActiveConditionBehaviour where T : IActiveCondition
    {
        public new T Condition
        {
            get { return (T) base.Condition; }
        }
    }
    
    public abstract class AbstractActiveConditionBehaviour : MonoBehaviour, IActiveCondition
    {
        [SerializeField]
        private AbstractPassiveConditionBehaviour[] _preconditions;
        [SerializeField]
        private ConditionResolution _resolution;

        private IActiveCondition _condition;

        public IActiveCondition Condition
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

        protected abstract IActiveCondition GetCondition();

        public event EventHandler<ConditionMetEventArgs> Met
        {
            // Going through Condition creates the condition if needed, so subscribing before Awake
            // still works.
            add
            {
                Condition.Met += value;
            }

            remove
            {
                // Reads the field directly so that unsubscribing never creates a condition just to
                // detach from it.
                if (_condition != null) { _condition.Met -= value; }
            }
        }

        public bool IsMet { get { return Condition.IsMet; } }

        public int ResolutionCode
        {
            get { return Condition.ResolutionCode; }
            set { Condition.ResolutionCode = value; }
        }

        public IConditionEvaluator ConditionEvaluator
        {
            set { Condition.ConditionEvaluator = value; }
        }

        private void Awake()
        {
            if (_condition == null)
            {
                InitializeCondition();
            }
        }

        private void InitializeCondition()
        {
            // The field is set before dependencies are wired, so the Condition getter inside
            // AddPrecondition returns it instead of initializing again.
            _condition = GetCondition();
            InitializeConditionDependencies();
        }

        private void InitializeConditionDependencies()
        {
            if (_preconditions != null)
            {
                foreach (AbstractPassiveConditionBehaviour conditionBehaviour in _preconditions)
                {
                    // Reading Condition initializes that precondition behaviour if its own Awake
                    // has not run yet, so the Awake order between components does not matter.
                    ICondition obj = conditionBehaviour.Condition;
                    AddPrecondition(obj);
                }
            }
            Condition.ResolutionCode = (int) _resolution;
            ConditionEvaluator = new ConditionEvaluator();
        }

        public void AddPrecondition(ICondition precondition)
        {
            Condition.AddPrecondition(precondition);
        }

        public void Cleanup()
        {
            Condition.Cleanup();
        }

        private void OnDestroy()
        {
            Cleanup();
        }
    }
}
