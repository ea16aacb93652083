/*
 * Sets a button's interactable flag to a fixed value whenever a wrapped event handler receives an
 * event. Several instances can enable and disable the same button on different events.
 */
using Cars.SMConditions;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Cars.UI
{
    public class SetButtonInteractivityOnEventBehaviour : MonoBehaviour
    {
        [SerializeField]
        private EventHandlerWrapperBehaviour _eventHandler;

        [SerializeField]
        private Button _button;

        [SerializeField]
        private bool _interactive;

        private void Awake()
        {
            _eventHandler.ReceivedEvent += _eventHandler_ReceivedEvent;
        }

        private void _eventHandler_ReceivedEvent(object sender, EventArgs e)
        {
            // The same value is written on every event, so this is a one-way switch, not a toggle.
            _button.interactable = _interactive;
        }

        private void OnDestroy()
        {
            if (_eventHandler != null)
            {
                _eventHandler.ReceivedEvent -= _eventHandler_ReceivedEvent;
            }
        }
    }
}
