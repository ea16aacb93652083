/*
 * Raises Started when a pointer presses this UI object and Stopped when it is released, so
 * listeners can act only while it is held.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Cars.Driving
{
	public class ReportReverseOnHoldBehaviour : MonoBehaviour, IPointerUpHandler, IPointerDownHandler
	{
		public event EventHandler<EventArgs> Started;
		public event EventHandler<EventArgs> Stopped;

		public void OnPointerUp(PointerEventData eventData)
		{
			Stopped.Raise(this);
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			Started.Raise(this);
		}
	}
}
