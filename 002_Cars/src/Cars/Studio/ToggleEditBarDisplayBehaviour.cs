/*
 * Raises and clears an animator bool as draggables are dragged or let go. The populator and the
 * backfiller each announce new draggables, and every one announced gets drag-start and grab-cancel
 * handlers. Dragging sets the bool to true and a canceled grab sets it to false. The draggables
 * are kept in a list so the handlers can be removed on destroy.
 */
using UnityEngine;
using Cars.UI.Draggable;

namespace Cars.Studio {
  public class ToggleEditBarDisplayBehaviour : MonoBehaviour {

    [SerializeField]
    private CategoryContentPopulatorBehaviour _populator;

    [SerializeField]
    private ContainerDraggableBackfillBehaviour _backfiller;

    [SerializeField]
    private Animator _animator;

    /// <summary>
    /// Must name a bool parameter defined in the animator's controller.
    /// </summary>
    [SerializeField]
    private string _animatorBoolName;

    /// <summary>
    /// Holds only draggables created after Awake, since subscriptions are made as the creation
    /// events arrive.
    /// </summary>
    private System.Collections.Generic.List<AbstractDraggableObjectBehaviour> _draggables;

    // Use this for initialization
    void Awake () {
      _draggables = new System.Collections.Generic.List<AbstractDraggableObjectBehaviour>();
      _populator.DraggableCreated += DraggableCreated;
      _backfiller.DraggableCreated += DraggableCreated;
    }

    private void DraggableCreated(object sender, DraggableCreatedEventArgs e){
      DraggableAnimationEventBehaviour draggable = e.Draggable;
      draggable.DragStarted += Draggable_DragStarted;
      draggable.GrabCanceled += Draggable_GrabCanceled;
      _draggables.Add(draggable);
    }

    private void Draggable_DragStarted(object sender, AbstractDraggableObjectEventArgs e){
      _animator.SetBool( _animatorBoolName, true );
    }

    private void Draggable_GrabCanceled(object sender, AbstractDraggableObjectEventArgs e){
      _animator.SetBool( _animatorBoolName, false );
    }

    /// <summary>
    /// Unity's overloaded null checks also skip objects already destroyed, so teardown order
    /// between these components does not matter.
    /// </summary>
    private void OnDestroy(){
      if( _populator != null ){
        _populator.DraggableCreated -= DraggableCreated;
      }
      if( _backfiller != null ){
        _backfiller.DraggableCreated -= DraggableCreated;
      }
      if( _draggables != null ){
        foreach( AbstractDraggableObjectBehaviour draggable in _draggables ){
          if( draggable != null ){
            draggable.DragStarted -= Draggable_DragStarted;
            draggable.GrabCanceled -= Draggable_GrabCanceled;
          }
        }
      }
    }
  }
}
