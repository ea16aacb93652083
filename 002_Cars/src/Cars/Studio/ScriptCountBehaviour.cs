/*
 * Keeps a blackboard variable, named by _blackboardScriptCountName, equal to the number of objects
 * in the script container. Every add or remove writes the container's current count, and the clear
 * button writes zero. Handlers are attached in Awake and detached in OnDestroy.
 */
using NodeCanvas.Framework;
using Cars.UI.Draggable;
using ModulePresentationV2;
using UnityEngine;

namespace Cars.Studio
{
    public class ScriptCountBehaviour : MonoBehaviour
    {
        [SerializeField]
        Blackboard _blackboard;

        [SerializeField]
        string _blackboardScriptCountName;

        [SerializeField]
        DraggableObjectContainerReorderableListBehaviour _reorderableListContainer;

        [SerializeField]
        AbstractMonitorBehaviour _clearButton;

        int _currentScriptCount;
        
        void Awake()
        {
            _reorderableListContainer.ObjectAdded += ReorderableListContainer_ObjectAdded;
            _reorderableListContainer.ObjectRemoved += ReorderableListContainer_ObjectRemoved;
            _clearButton.Reported += ClearButton_Reported;
        }

        void ReorderableListContainer_ObjectAdded (object sender, AbstractDraggableObjectEventArgs e)
        {
            // Writing the container's count rather than incrementing means a repeated event
            // rewrites the same value instead of drifting. With three objects in the container,
            // the variable becomes 3.
            _blackboard.SetValue(_blackboardScriptCountName, _reorderableListContainer.DraggableObjects.Count);
        }
        
        void ReorderableListContainer_ObjectRemoved (object sender, AbstractDraggableObjectEventArgs e)
        {
            _currentScriptCount = _currentScriptCount >= 0 ? _currentScriptCount : 0;
            _blackboard.SetValue(_blackboardScriptCountName, _reorderableListContainer.DraggableObjects.Count);
        }
        
        void ClearButton_Reported (object sender, System.EventArgs e)
        {
            // Zero is written directly, without reading the container, so the value does not
            // depend on whether the container has emptied when the clear button reports.
            _currentScriptCount = 0;
            _blackboard.SetValue (_blackboardScriptCountName, _currentScriptCount);
        }

        void OnDestroy()
        {
            if (_reorderableListContainer != null)
            {
                _reorderableListContainer.ObjectAdded -= ReorderableListContainer_ObjectAdded;
                _reorderableListContainer.ObjectRemoved -= ReorderableListContainer_ObjectRemoved;
            }

            if (_clearButton != null)
            {
                _clearButton.Reported -= ClearButton_Reported;
            }
        }
    }
}
