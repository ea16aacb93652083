/*
 * Runs one assigned runnable whenever the assigned presentation behaviour ends with the expected
 * resolution. It subscribes to Ended in Awake and unsubscribes in OnDestroy.
 */
using ConditionsV2;
using Runnables;
using UnityEngine;

namespace ModulePresentationV2
{
	public class RunRunnableOnModuleEndedBehaviour : MonoBehaviour
	{
		[SerializeField] private ModulePresentationBehaviour _presentation;
		[SerializeField] private ConditionResolution _expectedResolution;
		[SerializeField] private AbstractRunnableBehaviour _runnable;
		
		private void Awake()
		{
			_presentation.Ended += HandleEnded;
		}
		
		private void OnDestroy()
		{
			if (_presentation != null)
				_presentation.Ended -= HandleEnded;
		}
		
		private void HandleEnded(object sender, ModuleEndedEventArgs e)
		{
			// The enum is compared by its int value. For example, a resolution whose value is 1
			// matches only an Ended event with ResolutionCode 1; any other code runs nothing.
			if (e.ResolutionCode == (int)_expectedResolution) {
				_runnable.Run ();
			}
		}
	}
}
