/*
 * Moves a blackboard UpdateAnimationController into one of four states chosen in the inspector, a
 * colour or Start, and passes it the configured localization key. The action then finishes with
 * success at once.
 */
using UnityEngine;
using UnityEngine.Networking;
using NodeCanvas.Framework;
using NodeCanvas.StateMachines;
using ParadoxNotion.Design;
using Cars.UI;

namespace Cars.SMActionTasks.AnimatorActions
{
    public class UpdateAnimationControllerActionTask : ActionTask
    {
        [RequiredField]
        public BBParameter<UpdateAnimationController> _updateAnimationController;
        public BBParameter<string> _infoTextLocalizationKey;
        public UpdateAnimationControllerState _goToState;

        protected override void OnExecute()
        {
            // The enum picks which GoTo method receives the key. For example, Blue calls GoToBlue
            // with the key parameter's current value.
            switch (_goToState)
            {
               case UpdateAnimationControllerState.Red:
                    _updateAnimationController.value.GoToRed(_infoTextLocalizationKey.value);
                    break;

                case UpdateAnimationControllerState.Blue:
                    _updateAnimationController.value.GoToBlue(_infoTextLocalizationKey.value);
                    break;

                case UpdateAnimationControllerState.Yellow:
                    _updateAnimationController.value.GoToYellow(_infoTextLocalizationKey.value);
                    break;

                case UpdateAnimationControllerState.Start:
                    _updateAnimationController.value.GoToStart(_infoTextLocalizationKey.value);
                    break;

                // Any other enum value changes nothing, but the action still ends with success
                // below.
                default:
                    break;
            }

            EndAction(true);
        }
    }
}
