/*
 * Gives a scene object its own driving interface by forwarding every call and property to the
 * DrivingControllerBehaviour singleton fetched in Awake. The singleton's DrivingStarted and
 * Stopped events are passed on to this component's subscribers with the original sender kept. The
 * subscriptions are removed in OnDestroy.
 */
using System;
using Cars.APIinterfaces;
using Cars.ToyAdapter;
using Sytavan;
using UnityEngine;

namespace Cars.Driving
{
  public class DrivingControllerContainerBehaviour : MonoBehaviour, IDriveControlable, IRawMotorControl
  {
    private DrivingControllerBehaviour _drivingController;

    private void Awake()
    {        
      // The singleton must be available when this Awake runs, since every later member uses this
      // reference without a check.
      _drivingController = SingletonBehaviour<DrivingControllerBehaviour>.Instance;
      _drivingController.DrivingStarted += _drivingController_DrivingStarted;
      _drivingController.Stopped += _drivingController_Stopped;
    }

    #region IDriveControlable Members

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

    public bool Reverse
    {
      set { _drivingController.Reverse = value; }
    }

    public float SpeedScale
    {
      get { return _drivingController.SpeedScale; }
      set { _drivingController.SpeedScale = value; }
    }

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

    private void _drivingController_DrivingStarted(object sender, EventArgs e)
    {
      // The sender passed on is the singleton's own, not this container.
      mDrivingStarted?.Invoke(sender, e);
    }

    private void _drivingController_Stopped(object sender, EventArgs e)
    {
      mStopped?.Invoke(sender, e);
    }

    public void Drive(Vector2 driveVector)
    {
      _drivingController.Drive(driveVector);
    }

    #endregion

    #region IDriveControlable implementation

    public void Drive(float speed)
    {
      _drivingController.Drive(speed);
    }

    public void DriveAbsolute(Vector2 driveVector)
    {
      _drivingController.DriveAbsolute(driveVector);
    }

    public void DriveWithRawMotors(RawMotorMode leftMode, float leftPower, RawMotorMode rightMode, float rightPower)
    {
      _drivingController.DriveWithRawMotors(leftMode, leftPower, rightMode, rightPower);
    }

    public void Steer(float steeringAngle)
    {
      _drivingController.Steer(steeringAngle);
    }

    #endregion

    void OnDestroy()
    {
      // Detaching stops the longer-lived singleton from calling into this destroyed component;
      // Unity's null comparison also treats a destroyed singleton as null and skips it.
      if (_drivingController != null)
      {
        _drivingController.DrivingStarted -= _drivingController_DrivingStarted;
        _drivingController.Stopped -= _drivingController_Stopped;
      }
    }
  }
}
