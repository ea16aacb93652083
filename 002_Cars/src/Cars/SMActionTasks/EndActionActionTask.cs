/*
 * Ends the action at once, reporting success or failure from the inspector's Success flag, which
 * defaults to true.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace Cars.SMActionTasks
{
    public class EndActionActionTask : ActionTask
    {
        public bool Success = true;

        protected override void OnExecute()
        {
            EndAction(Success);
            base.OnExecute();
        }
    }
}
