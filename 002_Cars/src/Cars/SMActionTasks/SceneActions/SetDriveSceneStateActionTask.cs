/*
 * Writes the DriveState chosen in the inspector into the DriveSceneState property of a blackboard
 * drive scene data container and ends with success in the same call. The info string is the
 * summary shown for the node.
 */
using Cars.UI.DriveScene;
using NodeCanvas.Framework;
using ParadoxNotion.Design;


namespace Cars.SMActionTasks.SceneActions
{
    [Category("Scene Transition")]
    public class SetDriveSceneStateActionTask : ActionTask
    {
        [RequiredField]
        public BBParameter<DriveSceneDataContainerBehaviour> _driveSceneStateChanger;
        [RequiredField]
        public DriveState _driveSceneState;

        protected override string info
        {
            get
            {
                return "Set the state of the drive scene";
            }
        }

        protected override void OnExecute()
        {
            _driveSceneStateChanger.value.DriveSceneState = _driveSceneState;
            EndAction(true);
        }
    }
}
