/*
 * Keeps flip drive on while the pointer is held on this element and turns it off on release,
 * ignoring presses that come within a short cooldown after the last release.
 */
using Cars.ToyAdapter;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Cars.Driving
{
  public class FlipDriveOnHeldBehaviour : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
  {
    [SerializeField]
    private LMQToyAdapterContainerBehaviour _toyContainer;

    [SerializeField]
    private float _cooldownTime = 0.15f;

    private float _releaseTime;

    private bool _pressed;

    #region IPointerDownHandler implementation

    public void OnPointerDown(PointerEventData eventData)
    {
      // With the 0.15 s default, a release at 2.0 s blocks a press at 2.1 s but accepts one at 2.2
      // s; a blocked press leaves _pressed false, so its release is ignored too.
      if (Time.time > _releaseTime + _cooldownTime)
      {
        _pressed = true;
        _toyContainer.EnableFlipDrive(_pressed);
      }
    }

    #endregion

    #region IPointerUpHandler implementation

    public void OnPointerUp(PointerEventData eventData)
    {
      if (_pressed)
      {
        _pressed = false;
        _releaseTime = Time.time;
        _toyContainer.EnableFlipDrive(_pressed);
      }
    }

    #endregion
  }
}
