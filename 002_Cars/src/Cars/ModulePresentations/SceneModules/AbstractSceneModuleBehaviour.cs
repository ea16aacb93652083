using System;
using Cars.SceneManagement;
using Cars.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Cars.ModulePresentations.SceneModules
{
    /// <summary>
    /// The module an overlay scene holds. It announces itself once its scene is loaded; dismissing
    /// it tells the resolution code and unloads its scene.
    /// </summary>
    public abstract class AbstractSceneModuleBehaviour : MonoBehaviour
    {
        public event EventHandler<IntEventArgs> Dismissed;
        public event EventHandler<EventArgs> Unloaded;

        protected virtual void Start()
        {
            SceneManagerBehaviour.Instance.ModuleLoaded(this);
        }

        public void Dismiss(int resolutionCode)
        {
            Dismissed.Raise(this, new IntEventArgs(resolutionCode));
            var unloading = SceneManager.UnloadSceneAsync(gameObject.scene);
            SceneManagerBehaviour.Instance.StartCoroutine(RaiseWhenUnloaded(unloading));
        }

        private System.Collections.IEnumerator RaiseWhenUnloaded(AsyncOperation unloading)
        {
            yield return unloading;
            Unloaded.Raise(this, EventArgs.Empty);
        }
    }
}
