/*
 * Drives through the container using a speed slider and a steering slider, and sends both values
 * every frame and on each slider change. While enabled, it puts its own speed scale into the
 * controller and restores the previous scale in OnDisable. On disable or destroy, it moves both
 * sliders to the middle and sends that neutral command.
 */
using Cars.Driving;
using UnityEngine;
using UnityEngine.UI;

namespace Drive
{
  public class DriveWithSlidersBehaviour : AbstractDriveBehaviour
  {
    [SerializeField]
    private DrivingControllerContainerBehaviour _drivingControllerContainer;

    [SerializeField]
    private Slider _speedSlider;

    [SerializeField]
    private Slider _steeringSlider;

    [SerializeField]
    private float _speedScale = 1f;

    private float _prevSpeedScale;

    private IDriveControlable _drivingController;

    public IDriveControlable DrivingController
    {
      get { return _drivingController; }
      set { _drivingController = value; }
    }

    void Awake()
    {
      // The DrivingController property can replace this, and OnEnable uses whichever controller is
      // set at that point.
      DrivingController = _drivingControllerContainer;
    }

    void OnEnable()
    {
      // Saved so OnDisable can restore the scale that was in effect before this component took
      // over.
      _prevSpeedScale = _drivingController.SpeedScale;
      _drivingController.SpeedScale = _speedScale;
      _speedSlider.onValueChanged.AddListener(HandleSpeedValueChanged);
      _steeringSlider.onValueChanged.AddListener(HandleSteeringValueChanged);
    }

    void Update()
    {
      SendDrivingCommand();
    }

    private void HandleSpeedValueChanged(float value)
    {
      SendDrivingCommand();
    }

    private void HandleSteeringValueChanged(float value)
    {
      SendDrivingCommand();
    }

    private void SendDrivingCommand()
    {
      // Steer goes first: it sends the new angle with the last speed, and Drive then sends the new
      // speed with that angle.
      _drivingController.Steer(_steeringSlider.value);
      _drivingController.Drive(_speedSlider.value);
    }

    private void SendDisablingDriveCommand()
    {
      // 0.5 is the middle of each slider's range, so this gives speed 0 and straight steering only
      // when the ranges are centred on zero, for example -1 to 1.
      _speedSlider.normalizedValue = 0.5f;
      _steeringSlider.normalizedValue = 0.5f;
      SendDrivingCommand();
    }

    private void UnRegisterEventHandlers()
    {
      if (_speedSlider != null)
      {
        _speedSlider.onValueChanged.RemoveListener(HandleSpeedValueChanged);
        _steeringSlider.onValueChanged.RemoveListener(HandleSteeringValueChanged);
      }
    }

    void OnDisable()
    {
      _drivingController.SpeedScale = _prevSpeedScale;
      // Listeners are removed before the sliders are moved to the middle, so those slider changes
      // don't call back into the handlers.
      UnRegisterEventHandlers();
      SendDisablingDriveCommand();
    }

    void OnDestroy()
    {
      SendDisablingDriveCommand();
      UnRegisterEventHandlers();
    }
  }
}
