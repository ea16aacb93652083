/*
 * Reacts to objects added to a draggable reorderable-list container by setting the "placed" bool
 * on each added object's Animator. It subscribes in Awake and detaches in OnDestroy.
 */
using Cars.UI.Draggable;
using UnityEngine;

namespace Cars.Studio
{
    public class DraggablePlacedSpriteSetterBehaviour : MonoBehaviour
    {
        [SerializeField]
        DraggableObjectContainerReorderableListBehaviour _scriptContainer;

        void Awake()
        {
            _scriptContainer.ObjectAdded += ScriptContainer_ObjectAdded;
        }

        void ScriptContainer_ObjectAdded (object sender, AbstractDraggableObjectEventArgs e)
        {
            // Requires the added object to carry an Animator.
            e.DraggableObject.GetComponent<Animator>().SetBool("placed", true);
        }

        void OnDestroy()
        {
            if (_scriptContainer != null)
            {
                _scriptContainer.ObjectAdded -= ScriptContainer_ObjectAdded;
            }
        }
    }
}
