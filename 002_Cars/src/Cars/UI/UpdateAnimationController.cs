/*
 * Each public GoTo method picks a state and hands it to GoTo. GoTo fires the animator trigger of
 * the same name and shows the localized text for the given key.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Cars.UI
{
    /// <summary>
    /// The update screen's animation: a trigger named after the state, and the localized text that
    /// goes with it.
    /// </summary>
    public class UpdateAnimationController : MonoBehaviour
    {
        [SerializeField]
        private Animator _animator;

        [SerializeField]
        private Text _infoText;

        public void GoToRed(string infoTextLocKey)
        {
            GoTo(UpdateAnimationControllerState.Red, infoTextLocKey);
        }

        public void GoToYellow(string infoTextLocKey)
        {
            GoTo(UpdateAnimationControllerState.Yellow, infoTextLocKey);
        }

        public void GoToBlue(string infoTextLocKey)
        {
            GoTo(UpdateAnimationControllerState.Blue, infoTextLocKey);
        }

        public void GoToStart(string infoTextLocKey)
        {
            GoTo(UpdateAnimationControllerState.Start, infoTextLocKey);
        }

        private void GoTo(UpdateAnimationControllerState state, string infoTextLocKey)
        {
            // The trigger name is the enum member's name, so Red fires the trigger "Red"; the
            // animator's triggers must be named to match.
            _animator.SetTrigger(state.ToString());
            // When the localization lookup returns null, the raw key is shown instead.
            _infoText.text = ScriptLocalization.Get(infoTextLocKey) ?? infoTextLocKey;
        }
    }
}
