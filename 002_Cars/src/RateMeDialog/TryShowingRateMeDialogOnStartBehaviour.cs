using UnityEngine;

namespace RateMeDialog
{
    /// <summary>
    /// This class is intended to illustrate how easy it is to use the dialog
    /// Make sure the RateMeDialogShowerBehaviour is accessible in the editor
    /// </summary>
	public class TryShowingRateMeDialogOnStartBehaviour : MonoBehaviour {

        [Attributes.Require, SerializeField]
        private RateMeDialogShowerBehaviour _dialogShower;

        private void Start()
        {
            // Called from Start so that every Awake in the scene, including the store launcher's,
            // has already run.
            _dialogShower.Evaluate();
        }
    }
}
