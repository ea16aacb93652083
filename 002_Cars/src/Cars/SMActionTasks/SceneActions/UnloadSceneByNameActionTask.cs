/*
 * Starts an async unload of the scene named on the blackboard and requests that unused assets be
 * unloaded. It ends with success without waiting for either operation to complete.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Cars.SMActionTasks.SceneActions
{
    public class UnloadSceneByNameActionTask : ActionTask
    {
        [RequiredField]
        public BBParameter<string> _sceneName;

        protected override void OnExecute()
        {
            SceneManager.UnloadSceneAsync(_sceneName.value);
            Resources.UnloadUnusedAssets();
            base.OnExecute();
            EndAction(true);
        }
    }
}
