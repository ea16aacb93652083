/*
 * Condition that latches true when the blackboard module factory raises Ended with a resolution
 * code equal to the expected resolution's integer value. OnCheck returns the latched value and
 * clears it, so each matching Ended event satisfies at most one check.
 */
using ConditionsV2;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using ModulePresentationV2;

namespace Cars.SMActionTasks.ModulePresentation
{
    [Category("Sytavan_ModulePresentation")]
    public class OnModuleDismissedWithResolutionActionTask : ConditionTask
    {
        [RequiredField]
        public BBParameter<AbstractModuleFactoryBehaviour> _moduleFactory;
        [RequiredField]
        public ConditionResolution _expectedResolution;

        private bool _resolvedAsExpected;

        protected override string OnInit()
        {
            _moduleFactory.value.Ended += Value_Ended;
            return base.OnInit();
        }

        private void Value_Ended(object sender, ModuleFactoryEndedEventArgs e)
        {
            // A code that does not match leaves an earlier latched match intact.
            if (e.ResolutionCode == (int)_expectedResolution)
            {
                _resolvedAsExpected = true;
            }
        }

        protected override bool OnCheck()
        {
            bool checkReturnValue = _resolvedAsExpected;
            _resolvedAsExpected = false;

            return checkReturnValue;
        }
    }
}
