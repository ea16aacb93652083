/*
 * Uses a UI slider as a one-axis joystick centred at 0.5. Every change in the slider's value is
 * raised again as PositionChanged. Releasing the pointer after a press inside the slider's
 * rectangle snaps the slider back to the centre. Reset also recentres it, which raises
 * PositionChanged again if the value moves.
 */
using System;
using Cars.Utils;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Drive
{
	[RequireComponent(typeof(RectTransform))]
	public class JoystickSliderBehaviour : AbstractJoystickBehaviour, 
		IPointerDownHandler, IPointerUpHandler
	{
		[SerializeField] 
		private Slider _slider;
		private RectTransform _rectTransform;
		private bool _dragging;
		
		public event EventHandler<FloatEventArgs> PositionChanged;
        
		private void Awake()
		{
			_slider.onValueChanged.AddListener(HandleOnValueChanged);
		}

		private void Start()
		{
			_rectTransform = transform as RectTransform;
			_slider.normalizedValue = 0.5f;
		}

		private void HandleOnValueChanged(float value)
		{
			PositionChanged.Raise(this, new FloatEventArgs(value));
		}		
		
		public void OnPointerDown(PointerEventData eventData)
		{
			// The compound OR keeps the flag true once any press has landed inside the rectangle.
			_dragging |= RectTransformUtility.RectangleContainsScreenPoint(
				_rectTransform, eventData.position, eventData.enterEventCamera);
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			if( _dragging )
				_slider.normalizedValue = 0.5f;
		}

		public override void Reset()
		{
			_slider.normalizedValue = 0.5f;
		}

		private void OnDestroy()
		{
			if (_slider != null)
				_slider.onValueChanged.RemoveListener(HandleOnValueChanged);
		}
	}
}
