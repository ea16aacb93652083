/*
 * Carries one touch sample: the pointer data, movement delta, screen and normalized positions, and
 * a velocity.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Cars.Driving
{
  public class PositionEventArgs : EventArgs
  {
    public PointerEventData Touch { get; set; }

    public Vector2 Delta { get; set; }

    public Vector3 ScreenTouchPosition { get; set; }

    public Vector2 NormalizedTouchPosition { get; set; }

    public float Velocity { get; set; }

    public override string ToString()
    {
      // Touch must not be null here, because its pointerId is read to build the string.
      return string.Format("[PositionEventArgs: Touch={0}, Delta={1}, ScreenTouchPosition={2}, NormalizedTouchPosition={3}, Velocity={4}]", Touch.pointerId, Delta, ScreenTouchPosition, NormalizedTouchPosition, Velocity);
    }
  }
}
