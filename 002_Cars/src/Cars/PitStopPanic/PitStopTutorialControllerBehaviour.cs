/*
 * Sets up a shared tutorial controller for this mini-game and keeps its text in step. Each step
 * shows the localised string whose key sits at that step's index in _tutorialKeys. On next and
 * previous clicks it reloads the text and, at certain steps, switches which example objects are
 * visible in the demo lane.
 */
using Cars.TutorialSystem;
using ModulePresentationV2;
using ValneRen;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Cars.PitStopPanic
{
    public class PitStopTutorialControllerBehaviour : MonoBehaviour
    {
        [SerializeField]
        private TutorialControllerBehaviour _tutorialController;

        [SerializeField]
        private SytavanPrefEnumSelector _valneRenKey;

        [SerializeField]
        private TutorialType _tutorialType;

        [SerializeField]
        private int _numberOfSteps;

        /// <summary>
        /// Needs a key for every step index the controller can reach, or the lookup throws.
        /// </summary>
        [SerializeField]
        private List<string> _tutorialKeys;

        [SerializeField]
        private Animator _laneAnimator;

        [SerializeField]
        private GameObject _singlePart;

        [SerializeField]
        private GameObject _doublePart;

        [SerializeField]
        private GameObject _nullBlock;

        /// <summary>
        /// Description is set from CurrentStep before StartTutorial runs.
        /// </summary>
        private void Awake()
        {
            _tutorialController.NextButtonClicked += _tutorialController_NextButtonClicked;
            _tutorialController.PrevButtonClicked += _tutorialController_PrevButtonClicked;
            _tutorialController.Description = I2.Loc.ScriptLocalization.Get(_tutorialKeys[_tutorialController.CurrentStep]);
            _tutorialController.NumberOfSteps = _numberOfSteps;
            _tutorialController.TutorialType = _tutorialType;
            _tutorialController.ValneRenKey = _valneRenKey;
            _tutorialController.StartTutorial();
            
        }

        private void _tutorialController_NextButtonClicked(object sender, EventArgs e)
        {
            _tutorialController.Description = I2.Loc.ScriptLocalization.Get(_tutorialKeys[_tutorialController.CurrentStep]);
            CheckSpecialCases();
        }

        private void _tutorialController_PrevButtonClicked(object sender, EventArgs e)
        {
            _tutorialController.Description = I2.Loc.ScriptLocalization.Get(_tutorialKeys[_tutorialController.CurrentStep]);
            CheckSpecialCases();
        }

        /// <summary>
        /// Only steps 2, 3 and 7 change the scene. Step 2 turns the lane on and shows the single
        /// part, step 3 swaps in the double part, and step 7 shows only the null block. Any other
        /// step leaves the objects as the last special step set them, so stepping back from 2 to 1
        /// leaves the lane animation on.
        /// </summary>
        private void CheckSpecialCases()
        {
            switch (_tutorialController.CurrentStep)
            {
                case 2:
                    _laneAnimator.SetBool("on", true);
                    _singlePart.SetActive(true);
                    _doublePart.SetActive(false);
                    _nullBlock.SetActive(false);
                    break;

                case 3:
                    _singlePart.SetActive(false);
                    _doublePart.SetActive(true);
                    _nullBlock.SetActive(false);
                    break;

                case 7:
                    _singlePart.SetActive(false);
                    _doublePart.SetActive(false);
                    _nullBlock.SetActive(true);
                    break;              

            }
        }

            /// <summary>
            /// Detaches the click handlers added in Awake.
            /// </summary>
            private void OnDestroy()
        {
            if (_tutorialController != null)
            {
                _tutorialController.NextButtonClicked -= _tutorialController_NextButtonClicked;
                _tutorialController.PrevButtonClicked -= _tutorialController_PrevButtonClicked;
            }
        }

    }
}
