/*
 * Starts the analytics session through the linked control, once, in Start.
 */
using UnityEngine;

namespace Analytics
{
	public class StartAnalyticsSessionOnStartBehaviour : MonoBehaviour
	{
		[SerializeField]
		AnalyticsControlBehaviour _analyticsControl;

		void Start()
		{
			_analyticsControl.StartAnalytics();
		}
	}
}
