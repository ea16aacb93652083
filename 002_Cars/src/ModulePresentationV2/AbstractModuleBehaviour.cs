/*
 * A displayable module that dismisses itself when any inspector end condition fires, passing that
 * condition's resolution code to Dismissed subscribers. After dismissal, its two serialized flags
 * decide whether it is destroyed immediately, on the next active scene change, or not at all. Show
 * reuses the object when it is active in the hierarchy and otherwise instantiates a copy, as for a
 * prefab. The generic Show returns that as T, or null if it is another type.
 */
using System;
using ConditionsV2;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ModulePresentationV2
{
    public abstract class AbstractModuleBehaviour<T> : AbstractModuleBehaviour where T : AbstractModuleBehaviour
    {
        public new T Show()
        {
            return base.Show() as T;
        }
    }
    public abstract class AbstractModuleBehaviour : MonoBehaviour
    {
        [SerializeField] private bool _destroyOnDismiss = true;
        [SerializeField] private bool _destroyOnSceneLoaded;

        [SerializeField]
        private AbstractActiveConditionBehaviour[] _endConditions;

        private bool _destroyed;

        public event EventHandler<DismissedEventArgs> Dismissed;

        public class DismissedEventArgs : EventArgs
        {
            public int ResolutionCode;
        }

        private void Awake()
        {
            _destroyed = false;
            foreach (AbstractActiveConditionBehaviour condition in _endConditions)
            {
                condition.Met += Condition_Met;
            }
        }

        private void Condition_Met(object sender, ConditionMetEventArgs e)
        {
            Dismiss(e.ResolutionCode);
        }

        public void Dismiss(int resolutionCode = 0)
        {
            if (Dismissed != null)
            {
                Dismissed(this, new DismissedEventArgs {ResolutionCode = resolutionCode});
            }
            // Deferring to the scene change clears the immediate-destroy flag, so the check below
            // is skipped and the object is destroyed only once.
            if (_destroyOnSceneLoaded)
            {
                _destroyOnDismiss = false; // don't allow this module to be destroyed twice
                SceneManager.activeSceneChanged += SceneManager_ActiveSceneChanged;
            }
            if (_destroyOnDismiss && !_destroyed)
            {
                DestroyObject(gameObject);
            }
        }

        private void SceneManager_ActiveSceneChanged(Scene arg0, Scene arg1)
        {
            // Unsubscribes first so the handler runs for one scene change only.
            SceneManager.activeSceneChanged -= SceneManager_ActiveSceneChanged;

            if (!_destroyed)
            {
                Destroy(gameObject);
            }
        }

        public AbstractModuleBehaviour Show()
        {
            AbstractModuleBehaviour instance;
            if (gameObject.activeInHierarchy)
            {
                instance = this;
            }
            else
            {
                instance = Instantiate(this);
            }
            return instance;
        }

        public void OnDestroy()
        {
            _destroyed = true;
            // Detaching here stops end conditions from calling Dismiss on a destroyed module.
            foreach (AbstractActiveConditionBehaviour condition in _endConditions)
            {
                condition.Met -= Condition_Met;
            }
        }
    }
}
