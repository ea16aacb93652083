/*
 * Reports through this monitor whenever the referenced draggable ends a drag, passing the drag
 * event args through unchanged. The subscription lives from Awake to OnDestroy.
 */
using Cars.UI.Draggable;
using ModulePresentationV2;
using UnityEngine;

namespace Cars.Studio
{
    public class ReportOnDraggableReleasedBehaviour : AbstractMonitorBehaviour
    {
        [SerializeField]
        DraggableAnimationEventBehaviour _draggable;

        void Awake()
        {
            _draggable.DragEnded += Draggable_DragEnded;
        }

        void Draggable_DragEnded (object sender, AbstractDraggableObjectEventArgs e)
        {
            OnReported(e);
        }

        void OnDestroy()
        {
            if (_draggable != null)
            {
                _draggable.DragEnded -= Draggable_DragEnded;
            }
        }
    }
}
