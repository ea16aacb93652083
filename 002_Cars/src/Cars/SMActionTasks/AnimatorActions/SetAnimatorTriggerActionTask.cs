/*
 * NodeCanvas action that fires one animator trigger, named by a blackboard parameter, and ends on
 * the same frame.
 */
using UnityEngine;

namespace Cars.SMActionTasks.AnimatorActions
{
	public class SetAnimatorTriggerActionTask : NodeCanvas.Framework.ActionTask
	{
		[ParadoxNotion.Design.RequiredField]
		public NodeCanvas.Framework.BBParameter<Animator> _animator;

		[ParadoxNotion.Design.RequiredField]
		public NodeCanvas.Framework.BBParameter<string> _triggerName;

		protected override void OnExecute()
		{
			_animator.value.SetTrigger(_triggerName.value);
			EndAction();
		}
	}
}
