/*
 * Tracks a list of draggable animation objects so that pressing one of them stops every other
 * tracked draggable from being dragged, until a grab cancel unlocks them all again. Draggables
 * join the list when the category populator or the backfiller creates them, or when the script
 * container adds one. They leave it when the script container removes one or clears its list, and
 * the source container's draggables leave it when categories are toggled.
 * SetDraggabilityOnAllDraggables lets other code switch the active state of every tracked
 * draggable at once.
 */
using System;
using System.Collections.Generic;
using Cars.Studio;
using DG.Tweening;
using UnityEngine;
namespace Cars.UI.Draggable
{
    public class DisableMultipleDragBehaviour : MonoBehaviour
    {
        [SerializeField] private CategoryContentPopulatorBehaviour _categoryPopulator;

        [SerializeField] private ContainerDraggableBackfillBehaviour _backfiller;

        [SerializeField] private CategoryDisplayManagerBehaviour _categoryDisplay;

        [SerializeField] private AbstractDraggableObjectContainerBehaviour _sourceContainer;
            
        [SerializeField] private DraggableObjectContainerReorderableListBehaviour _scriptContainer;

        /// <summary>
        /// Awake replaces this list with a new empty one, so anything assigned to it before Awake
        /// runs is dropped.
        /// </summary>
        public List<DraggableAnimationEventBehaviour> _draggableAnimations;

        public CategoryContentPopulatorBehaviour CategoryPopulator
        {
            get => _categoryPopulator;
            set => _categoryPopulator = value;
        }

        private void Awake()
        {
            _draggableAnimations = new List<DraggableAnimationEventBehaviour>();

            // The populator and the backfiller share one handler, so draggables from either source
            // get the same press and cancel wiring and the same tracking.
            CategoryPopulator.DraggableCreated += CategoryPopulator_DraggableCreated;
            _backfiller.DraggableCreated +=CategoryPopulator_DraggableCreated;
            _categoryDisplay.CategoriesToggled += CategoryDisplay_CategoriesToggled;

            _scriptContainer.ClearListRequested += ScriptContainer_ClearListRequested;
            
            _scriptContainer.ObjectRemoved += ScriptContainer_ObjectRemoved;
            _scriptContainer.ObjectAdded += ScriptContainer_ObjectAdded;
        }
        
        private void CategoryPopulator_DraggableCreated(object sender, DraggableCreatedEventArgs e)
        {
            var d = e.Draggable;

            d.PointerDown += Draggable_PointerDown;
            d.GrabCanceled += Draggable_GrabCanceled;
            
            // Creation does not check for duplicates, unlike ScriptContainer_ObjectAdded.
            _draggableAnimations.Add(d);
        }        
        
        private void CategoryDisplay_CategoriesToggled(object sender, EventArgs e)
        {
            // The source container's current draggables are taken out of tracking, so later
            // presses no longer lock or unlock them.
            RemoveFromList(_sourceContainer.DraggableObjects);
            
        }

        private void ScriptContainer_ClearListRequested(object sender, EventArgs e)
        {
            RemoveFromList(_scriptContainer.DraggableObjects);
        }

        private void Draggable_PointerDown(object sender, AbstractDraggableObjectEventArgs e)
        {
            AbstractDraggableObjectBehaviour draggable = e.DraggableObject;
            // Every tracked draggable except the pressed one is locked, and the pressed one keeps
            // its current flag. For example, with A, B and C tracked, pressing B sets A and C to
            // false and leaves B as it was.
            foreach (DraggableAnimationEventBehaviour d in _draggableAnimations)
            {
                if (draggable != d)
                {
                    d.DraggingAllowed = false;
                }
            }
        }
        
        private void Draggable_GrabCanceled(object sender, AbstractDraggableObjectEventArgs e)
        {
            // One cancel unlocks every tracked draggable, with no check of which press locked
            // them.
            foreach (DraggableAnimationEventBehaviour drag in _draggableAnimations)
            {
                drag.DraggingAllowed = true;
            }
        }
        
        private void ScriptContainer_ObjectAdded(object sender, AbstractDraggableObjectEventArgs e)
        {
            // The Contains check keeps a draggable that is already tracked from being listed
            // twice. The cast throws if the object is not a DraggableAnimationEventBehaviour.
            if (!_draggableAnimations.Contains((DraggableAnimationEventBehaviour)e.DraggableObject))
            {
                _draggableAnimations.Add((DraggableAnimationEventBehaviour)e.DraggableObject);
            }
        }
        
        private void ScriptContainer_ObjectRemoved(object sender, AbstractDraggableObjectEventArgs e)
        {
            int value = _draggableAnimations.IndexOf((DraggableAnimationEventBehaviour)e.DraggableObject);
            
            // IndexOf returns -1 for an object that is not tracked, so removal is skipped in that
            // case.
            if (value >= 0)
            {
                _draggableAnimations.RemoveAt(_draggableAnimations.IndexOf(
                    (DraggableAnimationEventBehaviour)e.DraggableObject));
            }

        }
       
        private void RemoveFromList(List<AbstractDraggableObjectBehaviour> list)
        {
            // Each item in the given list is looked up in the tracked list and removed if found.
            // An item of another type becomes null through the as cast.
            for (int i = 0; i < list.Count; i++)
            {
                int index = _draggableAnimations.IndexOf(list[i] as DraggableAnimationEventBehaviour);
                if (index >= 0)
                {
                    _draggableAnimations[index].Clicked -= Draggable_PointerDown;
                    _draggableAnimations[index].Clicked -= Draggable_GrabCanceled;
                    _draggableAnimations.RemoveAt(index);
                }
            }
        }
        
        private void DeregisterClickEvents()
        {
            foreach(DraggableAnimationEventBehaviour d in _draggableAnimations)
            {
                d.Clicked -= Draggable_PointerDown;
            }
        }

        public void SetDraggabilityOnAllDraggables(bool value)
        {
            // Unity objects that have been destroyed compare equal to null, so they are pruned
            // here before SetActiveState is called on what remains.
            _draggableAnimations.RemoveAll(obj => obj == null);
            
            foreach (DraggableAnimationEventBehaviour d in _draggableAnimations)
            {
                d.SetActiveState(value);
            }
        }

        private void OnDestroy()
        {
            if (_draggableAnimations != null)
            {
                foreach (DraggableAnimationEventBehaviour draggable in _draggableAnimations)
                {
                    // Entries can be null here because destroyed draggables are only pruned by
                    // SetDraggabilityOnAllDraggables.
                    if (draggable != null)
                    {
                        draggable.PointerDown -= Draggable_PointerDown;
                    }
                }
            }

            // Each serialized reference is checked before unsubscribing, since it may be
            // unassigned or already destroyed during teardown.
            if (_categoryPopulator != null)
            {
                _categoryPopulator.DraggableCreated -= CategoryPopulator_DraggableCreated;
            }

            if (_backfiller != null)
            {
                _backfiller.DraggableCreated -= CategoryPopulator_DraggableCreated;
            }

            if (_scriptContainer != null)
            {
                _scriptContainer.ClearListRequested -= ScriptContainer_ClearListRequested;
                _scriptContainer.ObjectRemoved -= ScriptContainer_ObjectRemoved;
                _scriptContainer.ObjectAdded -= ScriptContainer_ObjectAdded;
            }
        }
    }
}
