/*
 * Relays animator state entries to a monitor. In Start, the monitor finds the state machine
 * behaviour on its animator and registers itself. From then on, every entry into that state raises
 * the monitor's report.
 */
using UnityEngine;
using ModulePresentationV2;

namespace Cars.PitStopPanic
{
	public class AnimationStateMachineAbstractMonitorBehaviour : AbstractMonitorBehaviour
	{
		[SerializeField]
		Animator _animator;

		void Start()
		{
			// GetBehaviour returns the first matching behaviour, so only that one is linked to
			// this monitor.
			CarAnimateStateMachineReporterBehaviour carAnimateStateMachineReporter = _animator.GetBehaviour<CarAnimateStateMachineReporterBehaviour>();		
			carAnimateStateMachineReporter.AnimationEndedMonitor = this;
		}		
	}
	
	public class CarAnimateStateMachineReporterBehaviour : StateMachineBehaviour
	{
		public virtual AbstractMonitorBehaviour AnimationEndedMonitor { get; set; }
		
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			// State entries that happen before a monitor registers are skipped.
			if (AnimationEndedMonitor != null)
			{
				AnimationEndedMonitor.OnReported(System.EventArgs.Empty);
			}
		}	
	}
}
