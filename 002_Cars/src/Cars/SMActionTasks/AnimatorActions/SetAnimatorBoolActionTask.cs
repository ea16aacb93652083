/*
 * NodeCanvas action that sets several animator bool parameters at once, pairing each key with the
 * value at the same index, and then ends successfully.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Cars.SMActionTasks.AnimatorActions
{
	public class SetAnimatorBoolActionTask : NodeCanvas.Framework.ActionTask
	{
		[ParadoxNotion.Design.RequiredField]
		public NodeCanvas.Framework.BBParameter<Animator> _animator;

		[ParadoxNotion.Design.RequiredField]
		public List<string> _paramKeys = new List<string>();

		[ParadoxNotion.Design.RequiredField]
		public List<bool> _paramValues = new List<bool>();

		protected override void OnExecute()
		{
			// The loop runs over the key count, so _paramValues needs at least as many entries as
			// _paramKeys.
			for (int i = 0; i < _paramKeys.Count; i++)
			{
				_animator.value.SetBool(_paramKeys[i], _paramValues[i]);
			}
			
			EndAction(true);
		}
	}
}
