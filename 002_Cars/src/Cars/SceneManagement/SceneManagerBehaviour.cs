using System;
using System.Collections;
using Cars.ModulePresentations.SceneModules;
using Cars.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Cars.SceneManagement
{
    /// <summary>
    /// Loads scenes for the app: overlay scenes on top of the current one, and whole scenes behind a
    /// transition scene shown while the next one loads.
    /// </summary>
    public class SceneManagerBehaviour : SingletonBehaviour<SceneManagerBehaviour>, ISceneManager
    {
        public event EventHandler<StringEventArgs> SceneModuleLoaded;

        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// Loads the scene on top of the ones loaded; its module announces itself when it wakes.
        /// </summary>
        public void LoadScene(string sceneName)
        {
            SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
        }

        /// <summary>
        /// Shows the transition scene, then replaces it with the scene to load once that is ready.
        /// </summary>
        public void TransitionToScene(string transitionScene, string sceneToLoad)
        {
            SceneManager.LoadScene(transitionScene, LoadSceneMode.Single);
            StartCoroutine(LoadAfterTransition(sceneToLoad));
        }

        private IEnumerator LoadAfterTransition(string sceneToLoad)
        {
            yield return SceneManager.LoadSceneAsync(sceneToLoad, LoadSceneMode.Single);
        }

        /// <summary>
        /// A scene module tells that it is loaded.
        /// </summary>
        public void ModuleLoaded(AbstractSceneModuleBehaviour module)
        {
            SceneModuleLoaded.Raise(module, new StringEventArgs(module.gameObject.scene.name));
        }
    }
}
