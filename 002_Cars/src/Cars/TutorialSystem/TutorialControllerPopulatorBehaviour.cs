/*
 * Configures a tutorial controller from serialized values and keeps its description localized.
 * Awake sets the first page's text, step count, type and completion key, then starts the tutorial;
 * afterwards each next or previous event looks up the localization key at the controller's current
 * step.
 */
using UnityEngine;
using I2.Loc;
using System.Collections.Generic;
using System;
using ValneRen;

namespace Cars.TutorialSystem
{
	public class TutorialControllerPopulatorBehaviour : MonoBehaviour 
	{
		[SerializeField]
		private TutorialControllerBehaviour _tutorialController;
        [SerializeField]
        private SytavanPrefEnumSelector _valneRenKey;
        [SerializeField]
        private TutorialType _tutorialType;
		[SerializeField]
		private int _numberOfSteps;
		[SerializeField]
		private List<string> _tutorialKeys;

		void Awake()
		{
			// Subscribing before StartTutorial ensures no page change is missed.
			_tutorialController.NextButtonClicked += _tutorialController_NextButtonClicked;
			_tutorialController.PrevButtonClicked += _tutorialController_PrevButtonClicked;
			
			// CurrentStep is still its default 0 here, since StartTutorial has not yet run, so
			// this shows the first key's text.
			_tutorialController.Description = ScriptLocalization.Get(_tutorialKeys[_tutorialController.CurrentStep]);
			// These must precede StartTutorial, which uses the type for its animator trigger.
			_tutorialController.NumberOfSteps = _numberOfSteps;
            _tutorialController.TutorialType = _tutorialType;
            _tutorialController.ValneRenKey = _valneRenKey;
            _tutorialController.StartTutorial();
		}

		void _tutorialController_NextButtonClicked(object sender, System.EventArgs e)
		{
			// The controller raises this after advancing, so the new page's key is used;
			// _tutorialKeys needs at least as many entries as steps.
			_tutorialController.Description = ScriptLocalization.Get(_tutorialKeys[_tutorialController.CurrentStep]);
		}

		void _tutorialController_PrevButtonClicked(object sender, System.EventArgs e)
		{
			_tutorialController.Description = ScriptLocalization.Get(_tutorialKeys[_tutorialController.CurrentStep]);
		}

		void OnDestroy()
		{
			if (_tutorialController != null)
			{
				_tutorialController.NextButtonClicked -= _tutorialController_NextButtonClicked;
				_tutorialController.PrevButtonClicked -= _tutorialController_PrevButtonClicked;
			}
		}
	}
}
