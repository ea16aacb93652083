/*
 * Asks the blackboard scene manager container to go through the named transition scene to the
 * target scene. It ends at once and does not wait for that transition to finish.
 */
using Cars.SceneManagement;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
namespace Cars.SMActionTasks.SceneActions
{
    public class TransitionToSceneActionTask : ActionTask
    {
        public BBParameter<SceneManagerContainerBehaviour> _sceneManagerContainer;
        [RequiredField]
        public string _transitionScene;
        [RequiredField]
        public string _sceneToLoad;
        protected override void OnExecute()
        {
            _sceneManagerContainer.value.TransitionToScene(_transitionScene, _sceneToLoad);
            EndAction(true);
        }
    }
}
