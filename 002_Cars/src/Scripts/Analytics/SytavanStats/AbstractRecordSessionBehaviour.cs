/*
 * Base for session recorders: Start subscribes the abstract Monitor_OnStatReceived handler to the
 * OnStatReceived event of each stats monitor in the serialized list. Subclasses overriding Start
 * must call the base version.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Scripts.Analytics.SytavanStats
{
	public abstract class AbstractRecordSessionBehaviour : MonoBehaviour
	{
		[SerializeField]
		protected List<AbstractStatsMonitorBehaviour> _statsMonitors;

		protected virtual void Start()
		{
			RegisterForStatsEvents();
		}

		protected virtual void RegisterForStatsEvents() 
		{
			foreach(var monitor in _statsMonitors) {
				monitor.OnStatReceived += Monitor_OnStatReceived;
			}
		}

		protected abstract void Monitor_OnStatReceived(object sender, StatsEvent e);
	}
}
