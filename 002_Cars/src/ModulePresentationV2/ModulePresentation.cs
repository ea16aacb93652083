/*
 * Shows and hides a module through an IModuleFactory, driven by conditions. A start condition
 * firing triggers StartPresentation only when every passive precondition reports IsMet; an end
 * condition firing, or the factory raising its own Ended, triggers End with that resolution code.
 * IsShowing gates both transitions, so repeated start or end triggers in the same state are
 * ignored. Showing calls Show, then runs the start runnables in insertion order, then raises
 * Started; ending calls Hide, runs the end runnables, then raises Ended. Dispose detaches from the
 * start and end conditions and from the factory.
 */
using System;
using System.Collections.Generic;
using ConditionsV2;
using Runnables;

namespace ModulePresentationV2 {
    public class ModulePresentation : IModulePresentation, IDisposable {
        /// <summary>
        /// Passive conditions, polled only when a start condition fires; they never trigger a start
        /// on their own.
        /// </summary>
        private List<ICondition> _preconditions = new List<ICondition> ();
        private List<IActiveCondition> _startConditions = new List<IActiveCondition> ();
        private List<IActiveCondition> _endConditions = new List<IActiveCondition> ();
        private List<IRunnable> _startRunnables = new List<IRunnable> ();
        private List<IRunnable> _endRunnables = new List<IRunnable> ();

        private IModuleFactory _moduleFactory;

        public ModulePresentation (IModuleFactory moduleFactory)
        {
            ModuleFactory = moduleFactory;
        }

        /// <summary>
        /// Detaches from the previous factory before attaching to the new one, so a replaced
        /// factory no longer ends this presentation; assigning null leaves no factory attached.
        /// </summary>
        public IModuleFactory ModuleFactory {
            set {
                CleanupModuleFactory ();

                _moduleFactory = value;
                if (_moduleFactory != null)
                    _moduleFactory.Ended += ModuleFactory_Ended;
            }
        }

        private void ModuleFactory_Ended (object sender, ModuleFactoryEndedEventArgs e)
        {
            End (e.ResolutionCode);
        }


        /// <summary>
        /// Returns true for an empty list and stops at the first unmet condition.
        /// </summary>
        private bool ArePreconditionsMet {
            get {
                foreach (ICondition condition in _preconditions) {
                    if (!condition.IsMet) {
                        return false;
                    }
                }
                return true;
            }
        }

        public event EventHandler<EventArgs> Started;
        public event EventHandler<ModuleEndedEventArgs> Ended;

        public void AddPrecondition (ICondition precondition)
        {
            _preconditions.Add (precondition);
        }

        public void AddStartCondition (IActiveCondition condition)
        {
            _startConditions.Add (condition);
            // Adding the same condition twice subscribes it twice; the second handler call finds
            // IsShowing already true and does nothing.
            condition.Met += HandleStartConditionMet;
        }

        public void AddEndCondition (IActiveCondition condition)
        {
            _endConditions.Add (condition);
            condition.Met += HandleEndConditionMet;
        }

        private void AddEndConditions (List<IActiveCondition> endConditions)
        {
            if (endConditions == null)
                return;
            foreach (IActiveCondition condition in endConditions) {
                AddEndCondition (condition);
            }
        }

        private void HandleEndConditionMet (object sender, ConditionMetEventArgs e)
        {
            End (e.ResolutionCode);
        }

        private void HandleStartConditionMet (object sender, EventArgs e)
        {
            if (ArePreconditionsMet) {
                StartPresentation ();
            }
        }

        public bool IsShowing { get; private set; }
        /// <summary>
        /// Calling this directly bypasses the preconditions. A factory must be set first, since
        /// Show is called on it without a null check.
        /// </summary>
        public void StartPresentation ()
        {
            if (!IsShowing) {
                IsShowing = true;
                _moduleFactory.Show ();
                RunRunnables (_startRunnables);
                if (Started != null)
                    Started (this, EventArgs.Empty);
            }
        }

        public void End (int resolutionCode)
        {
            // An End while not showing is dropped together with its resolution code.
            if (IsShowing) {
                IsShowing = false;
                _moduleFactory.Hide ();
                RunRunnables (_endRunnables);
                if (Ended != null)
                    Ended (this, new ModuleEndedEventArgs { ResolutionCode = resolutionCode });
            }
        }

        public void AddStartRunnable (IRunnable startRunnable)
        {
            _startRunnables.Add (startRunnable);
        }

        public void AddEndRunnable (IRunnable endRunnable)
        {
            _endRunnables.Add (endRunnable);
        }

        private void RunRunnables (List<IRunnable> runnables)
        {
            if (runnables == null)
                return;

            foreach (IRunnable runnable in runnables) {
                runnable.Run ();
            }
        }

        private void CleanupModuleFactory ()
        {
            if (_moduleFactory != null)
                _moduleFactory.Ended -= ModuleFactory_Ended;
        }

        public void Dispose ()
        {
            // Entries are null-checked before unsubscribing; the lists themselves are left as they
            // are.
            for (int i = 0; i < _endConditions.Count; i++) {
                if (_endConditions [i] != null)
                    _endConditions [i].Met -= HandleEndConditionMet;
            }
            for (int i = 0; i < _startConditions.Count; i++) {
                if (_startConditions [i] != null)
                    _startConditions [i].Met -= HandleStartConditionMet;
            }
            CleanupModuleFactory ();
        }
    }
}
