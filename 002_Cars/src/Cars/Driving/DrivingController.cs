/*
 * Turns normalized drive and steer requests into commands on a toy adapter, using Ackermann
 * steering or an absolute heading. Every speed is clamped by MaxSpeed and then scaled, and every
 * Ackermann angle is clamped to the steering limits. Drive(float) and Steer each store their value
 * and resend it with the other's last stored value, while Drive(Vector2) sends both values without
 * storing them. Each speed-bearing call except the raw-motor path goes through
 * EvaluateDrivingEvents, which raises DrivingStarted or Stopped only when speed crosses between
 * zero and nonzero. MaxSpeed starts at 1, but the steering limits and SpeedScale start at 0, so
 * they must be set before driving or every angle and speed becomes 0.
 */
using System;
using Cars.APIinterfaces;
using Cars.ToyAdapter;
using Cars.Utils;
using Sytavan;
using UnityEngine;

namespace Cars.Driving
{
  public class DrivingController : IDriveControlable, IRawMotorControl
  {
    private const float DEFAULT_MAXSPEED = 1f;

    private ILMQToyAdapter _robotAdapter;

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

    /// <summary>
    /// Kept so Drive(float) can resend the current angle; DriveAbsolute also writes its heading
    /// here.
    /// </summary>
    private float _lastSteeringAngle;

    /// <summary>
    /// Kept so Steer can resend the current speed along with the new angle.
    /// </summary>
    private float _lastSpeed;

    /// <summary>
    /// True between a raised DrivingStarted and the next Stopped, so neither event repeats while
    /// speed stays on one side of zero.
    /// </summary>
    private bool _driving;

    public DrivingController(ILMQToyAdapter toyAdapter)
    {
      _robotAdapter = toyAdapter;
      MaxSpeed = DEFAULT_MAXSPEED;
    }

    public void Drive(float speed)
    {
      _lastSpeed = GetCorrectedSpeed(speed);
      _robotAdapter.DriveAckermann(_lastSteeringAngle, _lastSpeed);
      EvaluateDrivingEvents(_lastSpeed);
    }

    public void Drive(Vector2 driveVector)
    {
      float speed = GetCorrectedSpeed(driveVector.y);
      float steeringAngle = GetClampedSteeringAngle(GetCorrectedAngle(driveVector.x));
      _robotAdapter.DriveAckermann(steeringAngle, speed);
      EvaluateDrivingEvents(speed);
    }

    public void Steer(float steeringAngle)
    {
      // Steer leaves the speed unchanged, so it does not evaluate driving events.
      _lastSteeringAngle = GetClampedSteeringAngle(steeringAngle);
      _robotAdapter.DriveAckermann(_lastSteeringAngle, _lastSpeed);
    }

    public void DriveAbsolute(Vector2 driveVector)
    {
      // Atan2(x, y) measures from +y toward +x, so (0, 1) gives 0 degrees and (1, 0) gives 90;
      // this heading is not clamped to the steering limits.
      float angleInRadians = Mathf.Atan2(driveVector.x, driveVector.y);
      float heading = Mathf.Rad2Deg * angleInRadians;

      float speed = GetCorrectedSpeed(driveVector.magnitude);
      // Near-zero vectors have no reliable direction, so the stored heading is resent with speed 0
      // instead of being replaced.
      if (speed <= 0.01f)
      {
        _robotAdapter.SteerAbsolute(_lastSteeringAngle, 0f);
      }
      else
      {
        _lastSteeringAngle = heading;
        _robotAdapter.SteerAbsolute(heading, speed);
      }

      EvaluateDrivingEvents(speed);
    }

    public void DriveWithRawMotors(RawMotorMode leftMode, float leftPower, RawMotorMode rightMode, float rightPower)
    {
      _robotAdapter.DriveWithRawMotors(leftMode, leftPower, rightMode, rightPower);
    }

    private void EvaluateDrivingEvents(float speed)
    {
      // Started fires only on a change from stopped to a nonzero speed of either sign; Stopped
      // fires only when the speed returns to a value NearlyEqual treats as 0.
      if (!_driving && !(Math.Abs(speed).NearlyEqual(0f)))
      {
        InvokeDrivingStartedEvent();
        _driving = true;
      }
      else if (_driving && speed.NearlyEqual(0f))
      {
        InvokeStoppedEvent();
        _driving = false;
      }
    }

    private void InvokeDrivingStartedEvent()
    {
      mDrivingStarted.Raise(this, EventArgs.Empty);
    }

    private void InvokeStoppedEvent()
    {
      mStopped?.Invoke(this, EventArgs.Empty);
    }

    private float GetCorrectedSpeed(float speed)
    {
      // Clamp first, then scale: with MaxSpeed 0.4 and SpeedScale 0.8, an input of 1 becomes 0.4
      // and is sent as 0.32, and -1 becomes -0.32.
      return Mathf.Clamp(speed, -MaxSpeed, MaxSpeed) * SpeedScale;
    }

    private float GetClampedSteeringAngle(float angle)
    {
      return Mathf.Clamp(angle, MinSteeringAngle, MaxSteeringAngle);
    }

    private float GetCorrectedAngle(float x)
    {
      // Negated so a positive x gives a negative angle: x of 0.5 with MaxSteeringAngle 15 gives
      // -7.5, and callers then clamp the result.
      return -x * MaxSteeringAngle;
    }

    #region IDriveControlable Members implementation

    public float MaxSpeed { get; set; }

    public float MaxSteeringAngle { get; set; }

    public float MinSteeringAngle { get; set; }

    public float SpeedScale { get; set; }

    public bool Reverse
    {
      private get;
      set;
    }

    #endregion
  }
}
