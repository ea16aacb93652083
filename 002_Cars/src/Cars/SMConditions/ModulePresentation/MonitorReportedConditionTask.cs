/*
 * Condition that passes only through YieldReturn when the blackboard monitor raises Reported; it
 * subscribes once at init. Direct checks always return false.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using ModulePresentationV2;
using System;

namespace Cars.SMConditions.ModulePresentation
{
    [Category("Sytavan_ModulePresentation")]
    public class MonitorReportedConditionTask : ConditionTask
    {
        [RequiredField]
        public BBParameter<AbstractMonitorBehaviour> Monitor;

        protected override string OnInit()
        {
            Monitor.value.Reported += Monitor_Reported;
            return base.OnInit();
        }

        private void Monitor_Reported(object sender, EventArgs e)
        {
            YieldReturn(true);
        }

        protected override bool OnCheck()
        {
            return false;
        }
    }
}
