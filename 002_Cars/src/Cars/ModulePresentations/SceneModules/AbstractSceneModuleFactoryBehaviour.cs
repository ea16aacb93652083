/*
 * Loads a scene by its serialized name through the shared scene manager and waits for the manager
 * to report that scene's module. It then hooks the module's dismiss and unload events and passes
 * the module to OnShow, which subclasses override to configure it. Awake must run before Load,
 * because Load uses the manager fetched there. The _isLoading flag blocks another scene load until
 * the module reports that it was dismissed or unloaded. Listeners learn of those two outcomes
 * through SceneModuleDismissed and SceneModuleUnloaded, which pass on the module's sender and
 * arguments.
 */
using System;
using UnityEngine;
using Cars.SceneManagement;
using Cars.Utils;

namespace Cars.ModulePresentations.SceneModules
{
    public abstract class AbstractSceneModuleFactoryBehaviour : MonoBehaviour
    {
        [SceneSelector]
        [SerializeField]
        string _sceneName;

        AbstractSceneModuleBehaviour _sceneModule;
        ISceneManager _sceneManager;
        bool _isLoading;
        bool _isUnloading;

        public event EventHandler<EventArgs> SceneModuleLoaded;
        public event EventHandler<IntEventArgs> SceneModuleDismissed;
        public event EventHandler<EventArgs> SceneModuleUnloaded;

        void Awake()
        {
            _sceneManager = SceneManagerBehaviour.Instance;
        }

        /// <summary>
        /// The handler is removed and added again on every call, so repeated calls leave at most
        /// one handler until the matching scene arrives and removes it. Only the first call
        /// while not loading starts a scene load.
        /// </summary>
        public void Load()
        {
            _sceneManager.SceneModuleLoaded -= _sceneManager_SceneModuleLoaded;
            _sceneManager.SceneModuleLoaded += _sceneManager_SceneModuleLoaded;
            if (!_isLoading)
            {
                _isLoading = true;
                _sceneManager.LoadScene (_sceneName);
            }
        }

        void _sceneManager_SceneModuleLoaded (object sender, StringEventArgs e)
        {
            // The manager reports loaded modules by scene name, so modules from other scenes are
            // ignored and this handler stays attached.
            if (e.String == _sceneName)
            {
                _sceneModule = sender as AbstractSceneModuleBehaviour;
                if (_sceneManager != null)
                {
                    // Detaching after the first match means one completed load leads to one OnShow
                    // call.
                    _sceneManager.SceneModuleLoaded -= _sceneManager_SceneModuleLoaded;
                }
                _sceneModule.Dismissed += _sceneModule_Dismissed;
                _sceneModule.Unloaded += _sceneModule_Unloaded;
                OnShow (_sceneModule);
            }
        }

        void _sceneModule_Dismissed (object sender, IntEventArgs e)
        {
            // Clearing the flag lets the next Load call start a fresh scene load.
            _isLoading = false;
            if (_sceneModule != null)
            {
                _sceneModule.Dismissed -= _sceneModule_Dismissed;
            }
            SceneModuleDismissed.Raise(sender, e);
        }

        void _sceneModule_Unloaded (object sender, EventArgs e)
        {
            _isLoading = false;
            if (_sceneModule != null)
            {
                _sceneModule.Unloaded -= _sceneModule_Unloaded;
            }
            SceneModuleUnloaded.Raise(sender, e);
        }

        /// <summary>
        /// The default does nothing, so a factory without an override only loads the scene and
        /// forwards its events.
        /// </summary>
        protected virtual void OnShow(AbstractSceneModuleBehaviour sceneModule)
        {
        }
    }
}
