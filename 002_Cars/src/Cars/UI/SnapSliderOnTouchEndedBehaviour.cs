/*
 * Returns a slider to zero when the pointer is released over it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Cars.UI
{
    public class SnapSliderOnTouchEndedBehaviour : MonoBehaviour, IPointerUpHandler
    {
        [SerializeField]
        private Slider _slider;

        public void OnPointerUp(PointerEventData eventData)
        {
            // Assigning value raises onValueChanged, and 0 is clamped to the slider's minimum.
            _slider.value = 0f;
        }
    }
}
