using UnityEngine;

namespace Cars.Driving
{
  /// <summary>
  /// Once enabled, keeps the car going straight while the finger is only a little to one side:
  /// a sideways part smaller than _straightZone is dropped from the heading.
  /// </summary>
  public class AutoHeadingAdjustmentBehaviour : MonoBehaviour
  {
    [SerializeField]
    private float _straightZone = 0.1f;

    private bool _enabled;

    public void EnableAutoHeading()
    {
      _enabled = true;
    }

    public Vector2 GetAdjustedHeading(Vector2 heading)
    {
      if (_enabled && Mathf.Abs(heading.x) < _straightZone)
      {
        heading.x = 0f;
      }
      return heading;
    }
  }
}
