/*
 * Turns drifting on while the button is held and off on release by passing true or false to the
 * toy adapter container's Drift. After a release, presses are ignored until the cooldown passes,
 * and such an ignored press sends nothing on release because _pressed stays false.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Cars.ToyAdapter;

namespace Cars.Driving
{
    /// <summary>
    /// Interacts with lmq adapter behaviour and to parse out the Drifting component.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class DriftOnButtonHeldBehaviour : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField]
        private LMQToyAdapterContainerBehaviour _lmqToyAdapterContainer;

        [SerializeField]
        private float _cooldownTime = 0.15f;

        private float _releasedTime;

        private bool _pressed;

        // ---------------------------Unity Events and Methods ----------------------------
        public void OnPointerDown(PointerEventData eventData)
        {
            if(Time.time > _releasedTime + _cooldownTime)
			{
				_pressed = true;
				_lmqToyAdapterContainer.Drift(_pressed);
			}
        }

        public void OnPointerUp(PointerEventData eventData)
        {
			if (_pressed)
			{
				_pressed = false;
				_releasedTime = Time.time;
				_lmqToyAdapterContainer.Drift(_pressed);
			}
        }
    }
}
