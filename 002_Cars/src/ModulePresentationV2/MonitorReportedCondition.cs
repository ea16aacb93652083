/*
 * Active condition that evaluates on every Reported event of the given monitor, whatever the event
 * args. It subscribes in the constructor and unsubscribes in CleanupConditions.
 */
using ConditionsV2;

namespace ModulePresentationV2
{
	public class MonitorReportedCondition : AbstractActiveCondition
	{
		private IMonitor _monitor;

		public MonitorReportedCondition(IMonitor monitor, int resolutionCode = 0) : base(resolutionCode)
		{
			_monitor = monitor;
			_monitor.Reported += HandleReported;
		}

		private void HandleReported (object sender, System.EventArgs e)
		{
			Evaluate ();
		}

		protected override void CleanupConditions ()
		{
			if (_monitor != null)
				_monitor.Reported -= HandleReported;
		}
	}
}
