/*
 * Activates an object only while a slider sits exactly on one value, and deactivates it for any
 * other value.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetGameObjectActiveFromSliderBehaviour : MonoBehaviour
{
    [SerializeField]
    private Slider _slider;

    [SerializeField]
    private GameObject _gameObject;

    [SerializeField]
    private float _activeValue;

    /// <summary>
    /// The target's state is left unchanged until the first value change.
    /// </summary>
    private void Awake()
    {
        _slider.onValueChanged.AddListener(HandleSliderValueChange);
    }

    private void HandleSliderValueChange(float value)
    {
        // The comparison is exact. With _activeValue 1, a value of 1 activates the object and
        // 0.999 deactivates it, so this suits whole-number sliders.
        _gameObject.SetActive(value == _activeValue);
    }

    private void OnDestroy()
    {
        if (_slider != null)
        {
            _slider.onValueChanged.RemoveListener(HandleSliderValueChange);
        }
    }
}
