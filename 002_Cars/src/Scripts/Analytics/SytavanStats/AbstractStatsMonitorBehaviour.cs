/*
 * Base for components that publish StatsEvent values through OnStatReceived.
 */
using System;
using UnityEngine;

namespace Scripts.Analytics.SytavanStats
{
	public abstract class AbstractStatsMonitorBehaviour : MonoBehaviour
	{
		public abstract event EventHandler<StatsEvent> OnStatReceived;
	}
}
