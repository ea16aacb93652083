/*
 * Toy action that tells the blackboard's toy adapter to enter soft sleep and ends with success in
 * the same call. The adapter parameter is required, so a value must be assigned.
 */
using Cars.ToyAdapter;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using Sytavan;

namespace Cars.SMActionTask.ToyActions
{
    [Category("Toy Actions")]
    public class SoftSleepActionTask : ActionTask
    {
        [RequiredField]
        public BBParameter<LMQToyAdapterContainerBehaviour> _toyAdapter;

        protected override string info
        {
            get { return "Put to into soft sleep mode"; }
        }

        protected override void OnExecute()
        {
            _toyAdapter.value.SoftSleep();
            EndAction(true);
            base.OnExecute();
        }
    }
}
