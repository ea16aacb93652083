/*
 * Lets a slider switch between RC controls and a joystick, stored as a boolean preference under
 * _rcControlKey. Start loads the stored choice; later slider changes write it back and swap which
 * object is active.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Cars.UI.DriveScene
{
    public class DriveControlsSettingsBehaviour : MonoBehaviour
    {

        [ValneRen.SytavanPrefAttribute]
        [SerializeField]
        private string _rcControlKey;
        [SerializeField]
        private Slider _settingsSlider;
        [SerializeField]
        private GameObject _sytavanJoystick, _rcControls;

        private void Start()
        {
            // _settingsSlider.value = 1 if _rcControlKey is true.
            bool rcControlKeyMatches = ValneRen.PlayerPrefsAdapter.GetBool(_rcControlKey);
            _settingsSlider.value = rcControlKeyMatches ? 1 : 0;

            // The listener is added after the initial value is assigned, so loading the preference
            // does not immediately write it back.
            _settingsSlider.onValueChanged.AddListener(HandleUnityAction);
            _rcControls.gameObject.SetActive(rcControlKeyMatches);
            _sytavanJoystick.gameObject.SetActive(!rcControlKeyMatches);
        }

        private void HandleUnityAction(float arg0)
        {
            // Any value of 1 or more selects RC controls; for example 0.5 selects the joystick.
            bool newState = arg0 >= 1;
            ValneRen.PlayerPrefsAdapter.SetBool(_rcControlKey, newState);
            _rcControls.gameObject.SetActive(newState);
            _sytavanJoystick.gameObject.SetActive(!newState);
        }

        private void OnDestroy()
        {
            if (_settingsSlider != null)
            {
                _settingsSlider.onValueChanged.RemoveListener(HandleUnityAction);
            }
        }
    }
}
