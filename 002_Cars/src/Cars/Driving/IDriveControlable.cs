using System;
using UnityEngine;

namespace Cars.Driving
{
  /// <summary>
  /// Drives the car from the app's controls: speed and steering within set limits, in reverse if
  /// asked, and tells when driving starts and stops.
  /// </summary>
  public interface IDriveControlable
  {
    float MaxSpeed { get; set; }

    float MaxSteeringAngle { get; set; }

    float MinSteeringAngle { get; set; }

    bool Reverse { set; }

    float SpeedScale { get; set; }

    event EventHandler<EventArgs> DrivingStarted;

    event EventHandler<EventArgs> Stopped;

    void Drive(Vector2 driveVector);

    void Drive(float speed);

    void DriveAbsolute(Vector2 driveVector);

    void Steer(float steeringAngle);
  }
}
