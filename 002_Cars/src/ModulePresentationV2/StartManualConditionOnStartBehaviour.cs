/*
 * Triggers the assigned manual start condition in Start, after all Awake calls have run.
 */
using UnityEngine;

namespace ModulePresentationV2
{
	public class StartManualConditionOnStartBehaviour : MonoBehaviour
	{
		[SerializeField] private StartManuallyConditionBehaviour _startManuallyCondition;

		private void Start()
		{
			_startManuallyCondition.StartCondition ();
		}
	}
}
