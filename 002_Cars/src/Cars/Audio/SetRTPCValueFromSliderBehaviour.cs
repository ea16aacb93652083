/*
 * Keeps an audio RTPC, a UI slider and a saved integer preference in step. Start applies the
 * stored value to the RTPC and the slider. Later slider changes update the RTPC and save the new
 * value.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Cars.Audio
{
	public class SetRTPCValueFromSliderBehaviour : MonoBehaviour
	{
		[SerializeField]
		private Slider _slider;

		[SerializeField]
		private string _rtpcString;

		private int _value;

        [SerializeField]
        private ValneRen.SytavanPrefEnumSelector _sytavanPrefKey;

        private void Start()
		{
			_value = ValneRen.PlayerPrefsAdapter.GetInt(_sytavanPrefKey.Key);

			AkSoundEngine.SetRTPCValue(_rtpcString, _value);
			// The slider is set before the listener is added, so this assignment does not write
			// the preference back.
			_slider.value = _value;
			_slider.onValueChanged.AddListener(HandlerSliderValueChanged);
		}

        private void HandlerSliderValueChanged(float arg0)
		{
			// Casting truncates, so 2.7 becomes 2.
			_value = (int)arg0;
			AkSoundEngine.SetRTPCValue(_rtpcString, _value);
			ValneRen.PlayerPrefsAdapter.SetInt(_sytavanPrefKey.Key, _value);
		}

		private void OnDestroy()
		{
			if(_slider != null)
			{
				_slider.onValueChanged.RemoveListener(HandlerSliderValueChanged);
			}
		}
	}
}
