/*
 * Looks up a scene by the name on the blackboard through GetSceneByName and makes it the active
 * scene, then ends with success.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine.SceneManagement;

namespace Cars.SMActionTasks
{
    public class SetActiveSceneActionTask : ActionTask
    {
        [RequiredField]
        public BBParameter<string> _activeScene;

        protected override void OnExecute()
        {
            SceneManager.SetActiveScene(SceneManager.GetSceneByName(_activeScene.value));
            EndAction(true);
        }
    }
}
