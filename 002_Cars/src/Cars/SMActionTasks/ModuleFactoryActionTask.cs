/*
 * Shows a module factory. Without dismiss-on-end the action finishes at once and leaves the
 * factory shown. With it, the action keeps running until the factory raises Ended or the action is
 * stopped, then hides the factory and ends. The _dismissed flag lets only the first of those two
 * triggers hide it in a run.
 */
using NodeCanvas.Framework;
using ModulePresentationV2;
using ParadoxNotion.Design;

namespace Cars.SMActionTasks
{
    public class ModuleFactoryActionTask : ActionTask
    {
        [RequiredField]
        public BBParameter<AbstractModuleFactoryBehaviour> _moduleFactory;
        public bool _dismissOnEnd;

        private bool _dismissed;

        protected override string OnInit()
        {
            _dismissed = false;
            // This subscription is made once at init, so the handler stays attached across every
            // later run.
            _moduleFactory.value.Ended += Value_Ended;
            return base.OnInit();
        }

        protected override void OnExecute()
        {
            if (_dismissed)
            {
                _dismissed = false;
            }

            _moduleFactory.value.Show();
            _dismissed = false;

            if (!_dismissOnEnd)
            {
                EndAction(true);
            }
        }

        protected override void OnStop()
        {
            TryDismiss();
        }

        private void Value_Ended(object sender, ModuleFactoryEndedEventArgs e)
        {
            TryDismiss();
        }

        private void TryDismiss()
        {
            if (ShouldDismiss())
            {
                _dismissed = true;
                _moduleFactory.value.Hide();
                EndAction(true);
            }
        }

        private bool ShouldDismiss()
        {
            return _dismissOnEnd && !_dismissed;
        }
    }
}
