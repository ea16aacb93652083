/*
 * Active condition that evaluates each time the task monitor raises Completed. It subscribes in
 * the constructor and removes the handler in CleanupConditions.
 */
using System;
using ConditionsV2;

namespace ModulePresentationV2
{
	public class OnTaskCompleted : AbstractActiveCondition
	{
		private ITaskMonitor _taskMonitor;

		public OnTaskCompleted (ITaskMonitor taskMonitor, int resolutionCode = 0) : base (resolutionCode)
		{
			_taskMonitor = taskMonitor;
			_taskMonitor.Completed += HandleCompleted;
		}
		
		private void HandleCompleted (object sender, EventArgs e)
		{
			Evaluate ();
		}
		
		protected override void CleanupConditions ()
		{
			if (_taskMonitor != null) {
				_taskMonitor.Completed -= HandleCompleted;
			}
		}
	}
}
