/*
 * Alternates analytics calls on each report from the monitor: the first report logs the event, the
 * next ends it as a timed event, and so on.
 */
using ModulePresentationV2;
using UnityEngine;

namespace Analytics
{
	public class LogTimedToggleBehaviour : MonoBehaviour
	{
		[Attributes.Require]
		[SerializeField]
		LogAnalyticsEventBehaviour _logAnalytics;

		[Attributes.Require]
		[SerializeField]
		AbstractMonitorBehaviour _monitor;

		bool _toggled = false;

		void Awake()
		{
			_monitor.Reported += Monitor_Reported;
		}

		void Monitor_Reported (object sender, System.EventArgs e)
		{
			if(_toggled)
				_logAnalytics.EndTimedEvent ();
			else 
				_logAnalytics.LogEvent ();
				
			_toggled = !_toggled;
		}
	}
}
