/*
 * Turns each trigger of the linked game event into a ManeuverStatEvent stamped with the local time
 * and raised through OnStatReceived. The maneuver type is always LeftTurn, whatever the triggering
 * event was.
 */
using Cars.Driving.ManeuverDetectors;
using Cars.GameEvent;
using System;
using UnityEngine;



namespace Scripts.Analytics.SytavanStats
{
	public class ManeuverStatEvent : StatsEvent
	{
		public ManeuverType maneuverType;
	}

	public class ManeuverStatsMonitorBehaviour : AbstractStatsMonitorBehaviour
	{
		public override event EventHandler<StatsEvent> OnStatReceived;

		[SerializeField]
		AbstractGameEventBehaviour manueverEvent;

		void Start () 
		{
			manueverEvent.EventTriggered += ManueverEvent_EventTriggered;
		}

		void ManueverEvent_EventTriggered (object sender, EventArgs e)
		{
			OnStatReceived.Raise (this, new ManeuverStatEvent {
				startTime = DateTime.Now,
				maneuverType = global::Cars.Driving.ManeuverDetectors.ManeuverType.LeftTurn
			});
		}
	}
}
