/*
 * Previews an animation when one of the tracked draggable items is clicked. The item's bundle
 * plays on the toy animation controller, the item is marked as playing, and further clicks are
 * blocked until the controller reports completion. Items are tracked as the category populator and
 * the backfiller create them. They are dropped again when the category display switches categories
 * or the script list asks to be cleared. A click starts a preview only while both the local flag
 * and a blackboard bool are false, and listeners get PreviewStarted and PreviewFinished around
 * each preview.
 */
using Cars.Animation;
using Cars.ToyAdapter;
using Cars.UI.Draggable;
using Cars.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cars.Studio
{
    public class ClickToPreviewAnimationBehaviour : MonoBehaviour
    {
        #region Events

        public event EventHandler<EventArgs> PreviewStarted;

        public event EventHandler<EventArgs> PreviewFinished;

        #endregion Events

        #region Fields

        [SerializeField]
        private LMQToyAnimationControllerContainerBehaviour _animationController;

        [SerializeField]
        private CategoryContentPopulatorBehaviour _categoryPopulator;

        [SerializeField]
        private ContainerDraggableBackfillBehaviour _backfiller;

        [SerializeField]
        private CategoryDisplayManagerBehaviour _categoryDisplay;

        [SerializeField]
        private AbstractDraggableObjectContainerBehaviour _sourceContainer;

        [SerializeField]
        private DraggableObjectContainerReorderableListBehaviour _scriptContainer;

        [SerializeField]
        private LMQToyAdapterContainerBehaviour _toyAdapter;

        /// <summary>
        /// Replaced with an empty list in Awake, so serialized contents are discarded; filled by
        /// the creation handler and trimmed by RemoveFromList.
        /// </summary>
        public List<DraggableAnimationEventBehaviour> _draggableAnimations;

        /// <summary>
        /// True from an accepted click until the controller's completion arrives.
        /// </summary>
        private bool _playingAnimation;

        [SerializeField]
        private NodeCanvas.Framework.Blackboard _blackboard;

        /// <summary>
        /// Name of the blackboard bool that, while true, also blocks new previews.
        /// </summary>
        [SerializeField]
        private string _blackboardPlayingBoolName;

        /// <summary>
        /// The item the completion handler restores; set on each accepted click.
        /// </summary>
        private DraggableAnimationEventBehaviour _currentlyPreviewingAnimation;

        #endregion Fields

        #region Unity Methods

        private void Awake()
        {
            _draggableAnimations = new List<DraggableAnimationEventBehaviour>();

            _categoryPopulator.DraggableCreated += CategoryPopulator_DraggableCreated;
            // Both sources share one handler, so backfilled items are tracked and clickable the
            // same way as populated ones.
            _backfiller.DraggableCreated += CategoryPopulator_DraggableCreated;
            _categoryDisplay.CategoriesToggled += CategoryDisplay_CategoriesToggled;
            _scriptContainer.ClearListRequested += ScriptContainer_ClearListRequested;
        }

        #endregion Unity Methods

        #region Container Population

        private void CategoryPopulator_DraggableCreated(object sender, DraggableCreatedEventArgs e)
        {
            DraggableAnimationEventBehaviour draggableObject = e.Draggable;

            draggableObject.Clicked += Draggable_Clicked;

            _draggableAnimations.Add(draggableObject);
        }

        #endregion Container Population

        #region Event Handling

        private void ClearEmptyListItems()
        {
            for (int i = 0; i < _draggableAnimations.Count; i++)
            {
                if (_draggableAnimations[i] == null)
                {
                    _draggableAnimations.RemoveAt(i);
                    i--;
                }
            }
        }

        private void Draggable_Clicked(object sender, AbstractDraggableObjectEventArgs e)
        {
            // A click while either flag is set is ignored and raises no event.
            if (_playingAnimation == false && _blackboard.GetValue<bool>(_blackboardPlayingBoolName) == false)
            {
                // Every other tracked item becomes non-interactable; the clicked one keeps its
                // state.
                SetInteractableOnDraggables(false, e);

                _playingAnimation = true;
                var obj = e.DraggableObject;
                var animData = obj.gameObject.GetComponent<DraggableAnimationEventBehaviour>();
                _currentlyPreviewingAnimation = animData;

                // Subscribed per preview and removed in its handler, so it stays attached only
                // while a preview runs.
                _animationController.AnimationComplete += LmqToyContainer_ExecuteAnimationBundleComplete;

                // The manifest bundle id is cast to ushort for the controller.
                _animationController.PlayAnimation((ushort)animData.Data.BundleId, true);
                _currentlyPreviewingAnimation.Animator.SetBool("playing", true);

                // The previewed item can't be dragged while it plays.
                _currentlyPreviewingAnimation.DraggingAllowed = false;

                PreviewStarted.Raise();
            }
        }

        /// <summary>
        /// With event args the clicked item is skipped; with none, as on completion, every tracked
        /// item is set.
        /// </summary>
        private void SetInteractableOnDraggables(bool value, AbstractDraggableObjectEventArgs e = null)
        {
            if (e != null)
            {
                foreach (DraggableAnimationEventBehaviour draggable in _draggableAnimations)
                {
                    if (draggable != e.DraggableObject)
                    {
                        draggable.SetInteractable(value);
                    }
                }
            }
            else
            {
                foreach (DraggableAnimationEventBehaviour draggable in _draggableAnimations)
                {
                    draggable.SetInteractable(value);
                }
            }
        }

        private void CategoryDisplay_CategoriesToggled(object sender, EventArgs e)
        {
            // The display raises this before it starts repopulating, so the old category's items
            // are unhooked while they are still in the source container.
            RemoveFromList(_sourceContainer.DraggableObjects);
        }

        private void ScriptContainer_ClearListRequested(object sender, EventArgs e)
        {
            RemoveFromList(_scriptContainer.DraggableObjects);
        }

        /// <summary>
        /// Reverses each step of Draggable_Clicked: ends the item's preview, clears its playing
        /// flag, allows dragging, detaches itself, clears the busy flag and re-enables every
        /// tracked item.
        /// </summary>
        private void LmqToyContainer_ExecuteAnimationBundleComplete(object sender, UShortEventArgs e)
        {
            _currentlyPreviewingAnimation.SendPreviewEndedEvent();

            _currentlyPreviewingAnimation.Animator.SetBool("playing", false);
            _currentlyPreviewingAnimation.DraggingAllowed = true;
            _animationController.AnimationComplete -= LmqToyContainer_ExecuteAnimationBundleComplete;
            _playingAnimation = false;
            SetInteractableOnDraggables(true);
            PreviewFinished.Raise();
        }

        #endregion Event Handling

        #region Private Methods

        /// <summary>
        /// Each entry of the given container that is found in tracking loses its click handler and
        /// is removed; entries not found are skipped.
        /// </summary>
        private void RemoveFromList(List<AbstractDraggableObjectBehaviour> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                int index = _draggableAnimations.IndexOf(list[i] as DraggableAnimationEventBehaviour);

                if (index >= 0)
                {
                    _draggableAnimations[index].Clicked -= Draggable_Clicked;
                    _draggableAnimations.RemoveAt(index);
                }
            }
        }

        #endregion Private Methods

        #region Disable / Dispose

        private void DeregisterClickEvents()
        {
            foreach (DraggableAnimationEventBehaviour draggable in _draggableAnimations)
            {
                draggable.Clicked -= Draggable_Clicked;
            }
        }

        private void OnDestroy()
        {
            DeregisterClickEvents();

            if (_animationController != null)
            {
                _animationController.AnimationComplete -= LmqToyContainer_ExecuteAnimationBundleComplete;
            }

            if (_categoryPopulator != null)
            {
                _categoryPopulator.DraggableCreated -= CategoryPopulator_DraggableCreated;
            }

            if (_backfiller != null)
            {
                _backfiller.DraggableCreated -= CategoryPopulator_DraggableCreated;
            }

            if (_categoryDisplay != null)
            {
                _categoryDisplay.CategoriesToggled -= CategoryDisplay_CategoriesToggled;
            }

            if (_scriptContainer != null)
            {
                _scriptContainer.ClearListRequested -= ScriptContainer_ClearListRequested;
            }

            // Raised on destroy whether or not a preview is running.
            PreviewFinished.Raise();
        }

        #endregion Disable / Dispose
    }
}
