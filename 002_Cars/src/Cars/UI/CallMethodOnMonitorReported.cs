/*
 * Invokes a UnityEvent configured in the inspector each time a serialized monitor reports,
 * subscribing in Awake and unsubscribing in OnDestroy.
 */
using System;
using UnityEngine;
using ModulePresentationV2;
using UnityEngine.Events;

namespace Cars.UI
{
	public class CallMethodOnMonitorReported : MonoBehaviour 
	{
		[SerializeField]
		private AbstractMonitorBehaviour _monitor;
		[SerializeField]
		private UnityEvent _function;

		private void Awake()
		{
			_monitor.Reported+=_monitor_Reported;
		}

		void _monitor_Reported (object sender, EventArgs e)
		{
			if(_function != null)
			{
				_function.Invoke();
			}
		}

		void OnDestroy()
		{
			if(_monitor != null)
			{
				_monitor.Reported-=_monitor_Reported;
			}
		}
	}
}
