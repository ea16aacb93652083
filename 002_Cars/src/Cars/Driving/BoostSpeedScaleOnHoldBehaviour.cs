/*
 * Boosts the car while a pointer is held: pointer down sets the driving controller's speed scale
 * to the boost value, and pointer up restores the scale read in Start, each raising its event. A
 * press within the cooldown after a release is ignored, and its release then does nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Cars.Utils;
using System;

namespace Cars.Driving
{
	public class BoostSpeedScaleOnHoldBehaviour : MonoBehaviour, IPointerUpHandler, IPointerDownHandler
	{
		[SerializeField]
		private DrivingControllerContainerBehaviour _drivingController;

		[SerializeField]
		private float _cooldownTime = 0.15f;

		[SerializeField]
		private float _boostSpeedScale;

		private float _releaseTime;

		private bool _pressed;
		private float _originalSpeedScale;

		private void Start()
		{
			_originalSpeedScale = _drivingController.SpeedScale;
		}

		public event EventHandler<System.EventArgs> StartedBoosting;
		public event EventHandler<System.EventArgs> StoppedBoosting;

		public void OnPointerDown(PointerEventData eventData)
		{
			// For example, with a release at 10.0 s and a 0.15 s cooldown, a press at 10.1 is
			// ignored and one at 10.2 boosts.
			if (Time.time > _releaseTime + _cooldownTime)
			{
				_pressed = true;
				_drivingController.SpeedScale = _boostSpeedScale;
				StartedBoosting.Raise(this);
			}
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			if (_pressed)
			{
				_pressed = false;
				_releaseTime = Time.time;
				_drivingController.SpeedScale = _originalSpeedScale;
				StoppedBoosting.Raise(this);
			}
		}
	}
}
