/*
 * Mirrors the toy's battery percentage onto a slider. It shows the value known at Start and then
 * follows each change event.
 */
using Cars.Sensors;
using Cars.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Cars.UI
{
    public class SetSliderOnBatteryPercentageReceivedBehaviour : MonoBehaviour
    {
        [SerializeField]
        private ToyBatteryPercentageBehaviour _batteryPercentage;

        [SerializeField]
        private Slider _slider;

        private void Start()
        {
            // The value is set before subscribing, so the slider is correct even if no change
            // event ever arrives. Slider clamps values outside its min and max.
            _slider.value = _batteryPercentage.BatteryPercentage;
            _batteryPercentage.BatteryPercentageChanged += _batteryPercentage_BatteryPercentageChanged;
        }

        private void _batteryPercentage_BatteryPercentageChanged(object sender, FloatEventArgs e)
        {
            _slider.value = e.Value;
        }

        private void OnDestroy()
        {
            if (_batteryPercentage != null)
            {
                _batteryPercentage.BatteryPercentageChanged -= _batteryPercentage_BatteryPercentageChanged;
            }
        }
    }
}
