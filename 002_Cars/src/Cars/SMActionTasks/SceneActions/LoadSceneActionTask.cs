/*
 * Loads a named scene in the chosen LoadSceneMode, either synchronously or through a coroutine.
 * Without unloading, the action ends once the load call returns or the async load completes. With
 * unloading, it records the currently active scene and ends only from the sceneLoaded callback,
 * after it has started an async unload of that recorded scene.
 */
using UnityEngine;
using System.Collections;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

namespace Cars.SMActionTasks.SceneActions
{
    public class LoadSceneActionTask : ActionTask
    {
        [RequiredField]
        public string _sceneToLoad;
        [RequiredField]
        public LoadSceneMode _loadSceneMode;
        [RequiredField]
        public bool _loadSceneAsync;
        [RequiredField]
        public bool _unloadPrevScene;

        private string _prevScene;

        protected override void OnExecute()
        {
            if (_loadSceneAsync)
            {
                if (_unloadPrevScene)
                {
                    // Subscribing before the load starts means the handler is already attached
                    // when sceneLoaded fires for the new scene.
                    RegisterForSceneLoadedEvent();
                }

                StartCoroutine(LoadSceneAsync());
            }
            else
            {
                if (_unloadPrevScene)
                {
                    RegisterForSceneLoadedEvent();
                }

                SceneManager.LoadScene(_sceneToLoad, _loadSceneMode);

                if (!_unloadPrevScene)
                {
                    EndAction(true);
                }
            }
        }

        private IEnumerator LoadSceneAsync()
        {
            var async = SceneManager.LoadSceneAsync(_sceneToLoad, _loadSceneMode);

            while (!async.isDone)
            {
                yield return null;
            }

            // After an async load, the new scene becomes active if it can be found by name. The
            // sync path does not set the active scene here.
            var nextScene = SceneManager.GetSceneByName(_sceneToLoad);

            if (nextScene.IsValid())
            {
                SceneManager.SetActiveScene(nextScene);
            }

            if (!_unloadPrevScene)
            {
                EndAction(true);
            }
        }

        private void RegisterForSceneLoadedEvent()
        {
            _prevScene = SceneManager.GetActiveScene().name;
            SceneManager.sceneLoaded += SceneManager_SceneLoaded;
        }

        private void SceneManager_SceneLoaded(Scene arg0, LoadSceneMode arg1)
        {
            // Loads of other scenes are ignored, and the handler stays subscribed until the target
            // scene arrives.
            if (arg0.name == _sceneToLoad)
            {
                SceneManager.UnloadSceneAsync(_prevScene);
                Resources.UnloadUnusedAssets();
                SceneManager.sceneLoaded -= SceneManager_SceneLoaded;
                EndAction(true);
            }
        }
    }
}
