/*
 * Base event data for stats, carrying the time the stat started.
 */
using System;
using UnityEngine;

namespace Scripts.Analytics.SytavanStats
{
		public abstract class StatsEvent : EventArgs
		{
			public DateTime startTime;
		}
}
