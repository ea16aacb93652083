/*
 * Event data holding a joystick's normalized position as a vector.
 */
using System;
using UnityEngine;

namespace Drive
{
  [Serializable]
  public sealed class JoystickPositionEventArgs : EventArgs
  {
    public Vector3 NormalizedVector { get; set; }
  }
}
