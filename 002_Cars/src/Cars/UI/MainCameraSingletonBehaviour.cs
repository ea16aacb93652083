/*
 * Keeps one cached main camera for the app. The cache is refreshed whenever the active scene
 * changes, and it is refilled lazily on read.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace Cars.UI
{
    public class MainCameraSingletonBehaviour : SingletonBehaviour<MainCameraSingletonBehaviour>, IMainCameraProvider
    {
        private Camera _mainCamera;

        private void Awake()
        {
            SceneManager.activeSceneChanged += SceneManager_ActiveSceneChanged;
        }

        private void SceneManager_ActiveSceneChanged(Scene arg0, Scene arg1)
        {
            _mainCamera = Camera.current;
        }

        public Camera MainCamera
        {
            get
            {
                // Unity's overloaded null check is also true for a destroyed camera, so a camera
                // left over from an unloaded scene is replaced by the first entry of
                // Camera.allCameras.
                if (_mainCamera == null)
                {
                    _mainCamera = Camera.allCameras[0];
                }
                
                return _mainCamera;
            }
        }

        /// <summary>
        /// The static scene event would otherwise keep calling into this destroyed instance.
        /// </summary>
        protected override void OnDestroy()
        {
            SceneManager.activeSceneChanged -= SceneManager_ActiveSceneChanged;
            base.OnDestroy();
        }
    }
}
