/*
 * Toy action that asks the blackboard toy adapter to run the animation profile with the configured
 * byte bundle ID. It ends with success before calling the base OnExecute.
 */
using Cars.ToyAdapter;
using NodeCanvas.Framework;
using NodeCanvas.StateMachines;
using ParadoxNotion.Design;
using Sytavan;

namespace Cars.SMActionTasks.ToyAdapterActions
{
    [Category("Toy Actions")]
    public class ExecuteAnimationProfileActionTask : ActionTask
    {
        [RequiredField]
        public BBParameter<LMQToyAdapterContainerBehaviour> ToyAdapter;
        [RequiredField]
        public byte AnimationBundleId;

        protected override void OnExecute()
        {
            ToyAdapter.value.ExecuteAnimationProfile(AnimationBundleId);

            EndAction(true);
            base.OnExecute();
        }
    }
}
