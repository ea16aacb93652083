/*
 * Shows one module instance at a time from a prefab. Show creates it, lets the subclass configure
 * it in OnShow, then raises Started. When the instance is dismissed, Ended reports its resolution
 * code and a later Show can create a new one. Hide and destroying the factory both dismiss the
 * open module.
 */
using System;
using UnityEngine;

namespace ModulePresentationV2
{
    public abstract class AbstractModuleFactoryBehaviour<T> : AbstractModuleFactoryBehaviour where T : AbstractModuleBehaviour
    {
        protected override void OnShow(AbstractModuleBehaviour viewInstance)
        {
            // Throws InvalidCastException if the prefab's instance is not a T.
            OnShow((T) viewInstance);
        }

        protected abstract void OnShow(T viewInstance);
    }

    public abstract class AbstractModuleFactoryBehaviour : MonoBehaviour, IModuleFactory
    {
        [SerializeField]
        private AbstractModuleBehaviour _viewPrefab;

        private AbstractModuleBehaviour _viewInstance;

        public event EventHandler<EventArgs> Started;

        public event EventHandler<ModuleFactoryEndedEventArgs> Ended;

        public void Show()
        {
            if (_viewInstance == null)
            {
                _viewInstance = _viewPrefab.Show();
                // Subscribed before OnShow, so a dismissal triggered while configuring is still
                // reported through Ended.
                _viewInstance.Dismissed += HandleDismissed;
                OnShow(_viewInstance);
                if (Started != null)
                {
                    Started(this, EventArgs.Empty);
                }
            }
        }

        protected virtual void OnShow(AbstractModuleBehaviour viewInstance)
        { }

        public void Hide()
        {
            if (_viewInstance != null)
            {
                _viewInstance.Dismiss();
            }
        }

        private void EndModule(int resolutionCode)
        {
            // The instance is detached and cleared before Ended is raised, so an Ended handler can
            // call Show again.
            _viewInstance.Dismissed -= HandleDismissed;
            _viewInstance = null;
            if (Ended != null)
            {
                Ended(this, new ModuleFactoryEndedEventArgs {ResolutionCode = resolutionCode});
            }
        }

        private void OnDestroy()
        {
            Hide();
        }

        private void HandleDismissed(object sender, AbstractModuleBehaviour.DismissedEventArgs e)
        {
            EndModule(e.ResolutionCode);
        }
    }
}
