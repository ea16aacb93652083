/*
 * Posts the Wwise event whose ID is stored on a blackboard AkAmbient, on that component's game
 * object, then ends with success.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using Sytavan;
namespace Cars.SMActionTasks
{
    public class PostWwiseEventActionTask : ActionTask
    {
        public BBParameter<AkAmbient> _event;
        protected override void OnExecute()
        {
            AkSoundEngine.PostEvent((uint)_event.value.eventID, _event.value.gameObject);
            base.OnExecute();
            EndAction(true);
        }
    } 
}
