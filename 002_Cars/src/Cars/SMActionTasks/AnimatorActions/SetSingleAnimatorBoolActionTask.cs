/*
 * NodeCanvas action that sets one named animator bool to a fixed value and ends successfully at
 * once.
 */
using UnityEngine;

namespace Cars.SMActionTasks.AnimatorActions
{
	public class SetSingleAnimatorBoolActionTask : NodeCanvas.Framework.ActionTask
	{
		[ParadoxNotion.Design.RequiredField]
		public NodeCanvas.Framework.BBParameter<Animator> _animator;

		/// <summary>
		/// The name and value are plain serialized fields, not blackboard parameters, so they are
		/// fixed for each task.
		/// </summary>
		[SerializeField]
		public string _parameterName;
		[SerializeField]
		public bool _parameterValue;

		protected override void OnExecute()
		{
			_animator.value.SetBool(_parameterName, _parameterValue);
			EndAction(true);
		}
	} 
}
