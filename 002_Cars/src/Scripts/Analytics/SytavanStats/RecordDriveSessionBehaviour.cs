/*
 * Drive-session recorder that keeps the base Start subscription. Its handler only casts incoming
 * events that are ManeuverStatEvent and takes no further action.
 */
using Analytics.SytavanStats;
using UnityEngine.Assertions;


namespace Scripts.Analytics.SytavanStats
{
	public class RecordDriveSessionBehaviour :  AbstractRecordSessionBehaviour
	{
		protected override void Start()
		{
			base.Start();
		}

		protected override void Monitor_OnStatReceived (object sender, StatsEvent e)
		{
			if (e is ManeuverStatEvent) {
				var me = (ManeuverStatEvent)e;
			}
		}

		void OnDestroy()
		{
		}
	}
}
