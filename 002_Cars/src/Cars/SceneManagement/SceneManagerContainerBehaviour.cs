using UnityEngine;

namespace Cars.SceneManagement
{
    /// <summary>
    /// The scene's handle on the app's scene manager.
    /// </summary>
    public class SceneManagerContainerBehaviour : MonoBehaviour
    {
        public void LoadScene(string sceneName)
        {
            SceneManagerBehaviour.Instance.LoadScene(sceneName);
        }

        public void TransitionToScene(string transitionScene, string sceneToLoad)
        {
            SceneManagerBehaviour.Instance.TransitionToScene(transitionScene, sceneToLoad);
        }
    }
}
