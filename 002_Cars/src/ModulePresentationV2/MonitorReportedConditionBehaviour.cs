/*
 * Scene component that builds a MonitorReportedCondition from the assigned monitor behaviour,
 * using the default resolution code 0.
 */
using ConditionsV2;
using UnityEngine;

namespace ModulePresentationV2
{
	public class MonitorReportedConditionBehaviour : AbstractActiveConditionBehaviour<MonitorReportedConditionBehaviour>
	{
		[SerializeField]
		private AbstractMonitorBehaviour _monitor;
		

		protected override IActiveCondition GetCondition()
		{
			var condition = new MonitorReportedCondition(_monitor);
			return condition;
		}
	}
}
