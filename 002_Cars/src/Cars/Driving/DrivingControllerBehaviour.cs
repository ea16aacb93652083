/*
 * Hosts one scene-wide DrivingController as a singleton component. It builds the controller in
 * Awake from inspector limits and the serialized toy adapter container. Every drive, steer and
 * property call is forwarded to that controller, and the controller's DrivingStarted and Stopped
 * events are re-raised with this component as the sender. Awake must run before any other member
 * is used, because every forwarding member dereferences the controller that Awake creates.
 */
using System;
using Cars.APIinterfaces;
using Cars.ToyAdapter;
using Sytavan;
using UnityEngine;

namespace Cars.Driving
{
  public class DrivingControllerBehaviour : SingletonBehaviour<DrivingControllerBehaviour>, IDriveControlable,
    IRawMotorControl
  {
    /// <summary>
    /// These inspector values are copied into the controller only once, in Awake; later changes to
    /// these fields don't reach it, but the public properties do.
    /// </summary>
    [SerializeField]
    private float _maxSpeed = 0.4f;

    [SerializeField]
    private float _minSteeringAngle = -15f;

    [SerializeField]
    private float _maxSteeringAngle = 15f;

    [SerializeField]
    private float _speedScale = 0.8f;

    /// <summary>
    /// Passed to the controller as its ILMQToyAdapter, so every drive command ends at this
    /// container.
    /// </summary>
    [SerializeField]
    private LMQToyAdapterContainerBehaviour _lmqToyAdapterContainer;

    private DrivingController _drivingController;

    public bool Reverse
    {
      set { _drivingController.Reverse = value; }
    }

    private void Awake()
    {
      InitializeDrivingController(_lmqToyAdapterContainer);
    }

    public void Drive(Vector2 driveVector)
    {      
      _drivingController.Drive(driveVector);
    }

    private void InitializeDrivingController(ILMQToyAdapter toy)
    {
      // A new controller starts with the default MaxSpeed, so the next four assignments replace
      // every limit and the scale before any drive call can run.
      _drivingController = new DrivingController(toy);
      _drivingController.MaxSpeed = _maxSpeed;
      _drivingController.MinSteeringAngle = _minSteeringAngle;
      _drivingController.MaxSteeringAngle = _maxSteeringAngle;
      _drivingController.SpeedScale = _speedScale;
      // Subscribed at creation, so listeners on this component see every start and stop transition
      // the controller detects after Awake.
      _drivingController.DrivingStarted += _drivingController_DrivingStarted;
      _drivingController.Stopped += _drivingController_Stopped;
    }

    void _drivingController_DrivingStarted(object sender, EventArgs e)
    {
      // The sender is replaced with this component, so listeners never receive the inner
      // controller.
      mDrivingStarted?.Invoke(this, e);
    }

    void _drivingController_Stopped(object sender, EventArgs e)
    {
      mStopped?.Invoke(this, e);
    }

    #region IDriveControlable implementation

    private EventHandler<EventArgs> mDrivingStarted;

    public event EventHandler<EventArgs> DrivingStarted
    {
      add { mDrivingStarted += value; }
      remove { mDrivingStarted -= value; }
    }

    private EventHandler<EventArgs> mStopped;

    public event EventHandler<EventArgs> Stopped
    {
      add { mStopped += value; }
      remove { mStopped -= value; }
    }

    public float MaxSpeed
    {
      get { return _drivingController.MaxSpeed; }
      set { _drivingController.MaxSpeed = value; }
    }

    public float MaxSteeringAngle
    {
      get { return _drivingController.MaxSteeringAngle; }
      set { _drivingController.MaxSteeringAngle = value; }
    }

    public float MinSteeringAngle
    {
      get { return _drivingController.MinSteeringAngle; }
      set { _drivingController.MinSteeringAngle = value; }
    }

    public float SpeedScale
    {
      get { return _drivingController.SpeedScale; }
      set { _drivingController.SpeedScale = value; }
    }

    public void Drive(float speed)
    {
      _drivingController.Drive(speed);
    }

    public void Steer(float steeringAngle)
    {
      _drivingController.Steer(steeringAngle);
    }

    public void DriveAbsolute(Vector2 driveVector)
    {
      _drivingController.DriveAbsolute(driveVector);
    }

    public void DriveWithRawMotors(RawMotorMode leftMode, float leftPower, RawMotorMode rightMode, float rightPower)
    {
      _drivingController.DriveWithRawMotors(leftMode, leftPower, rightMode, rightPower);
    }

    #endregion
  }
}
