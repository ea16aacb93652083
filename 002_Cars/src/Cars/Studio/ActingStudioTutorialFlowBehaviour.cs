/*
 * Runs a paged tutorial for the acting studio. When the scene's animate-in reporter fires, the
 * tutorial starts only if the flag stored under _valneRenKey.Key is false, and the help button
 * restarts it at any time. Pages come from _bodyTextKeys and are localized through
 * ScriptLocalization. The next and previous buttons move _tutorialIndex, refresh the body text and
 * page number, and fire Animator triggers. Interactable states of the control buttons are
 * snapshotted at start, locked down page by page, and restored when the tutorial ends or restarts
 * mid-run.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using I2.Loc;

namespace Cars.Studio
{
	public class ActingStudioTutorialFlowBehaviour : MonoBehaviour
	{
		[SerializeField]
		private Animator _animator;

		[SerializeField]
		private Animator _controlPanelAnimator;

		[SerializeField]
		private string _studioTrigger;

		[SerializeField]
		private ValneRen.SytavanPrefEnumSelector _valneRenKey;

		[SerializeField]
		private ModulePresentationV2.AbstractMonitorBehaviour _helpButton;

		[SerializeField]
		private ModulePresentationV2.AbstractMonitorBehaviour _nextButton;

		[SerializeField]
		private ModulePresentationV2.AbstractMonitorBehaviour _prevButton;

		[SerializeField]
		private Text _titleText;

		[SerializeField]
		private Text _bodyText;

		[SerializeField]
		private Text _pageNumber;

		[SerializeField]
		private List<string> _bodyTextKeys;

		[SerializeField]
		private List<Button> _controlButtons;

		[SerializeField]
		private ModulePresentationV2.AbstractMonitorBehaviour _tutorialFinishedReporter;

		[SerializeField]
		private ModulePresentationV2.AbstractMonitorBehaviour _sceneAnimatedInReporter;

		/// <summary>
		/// Zero-based page into _bodyTextKeys; the page number shown is this value plus one.
		/// </summary>
		private int _tutorialIndex;

		/// <summary>
		/// One entry per _controlButtons item, in the same order, filled by
		/// StoreOriginalControlButtonConfig and read back by ResetControlButtons.
		/// </summary>
		public List<bool> _controlPanelOriginalConfig;

		private void Awake()
		{
			_sceneAnimatedInReporter.Reported += SceneAnimatedInReporter_Reported;
			// The help button stays wired for the object's lifetime, so the tutorial can be
			// replayed after the stored flag is set.
			_helpButton.Reported += HelpButton_Reported;
		}

		void SceneAnimatedInReporter_Reported(object sender, EventArgs e)
		{
			bool isShown = ValneRen.PlayerPrefsAdapter.GetBool(_valneRenKey.Key);
			if (!isShown)
			{
				// The finished reporter is subscribed only on this automatic start, not when the
				// help button starts the tutorial.
				_tutorialFinishedReporter.Reported += TutorialFinishedReporter_Reported;
				StartTutorial();
			}
		}

		public void StartTutorial()
		{
			RegisterNextPrevButtons();

			// Read before "on" is set to true, so it tells whether a tutorial was already running
			// when StartTutorial was called.
			bool wasRunning = _animator.GetBool("on");
			_tutorialIndex = 0;
			_animator.SetTrigger(_studioTrigger);
			_animator.SetBool("on", true);
			_prevButton.gameObject.SetActive(false);

			_bodyText.text = ScriptLocalization.Get(_bodyTextKeys[_tutorialIndex]);
			_pageNumber.text = (_tutorialIndex + 1).ToString();

			// On a mid-run restart the buttons are first restored from the earlier snapshot, so
			// the new snapshot does not record states the tutorial itself disabled.
			if (wasRunning)
				ResetControlButtons();
			StoreOriginalControlButtonConfig();
		}

		private void RegisterNextPrevButtons()
		{
			// Removing before adding keeps one subscription per button however often StartTutorial
			// runs.
			_nextButton.Reported -= NextButton_Reported;
            _prevButton.Reported -= PrevButton_Reported;
			_nextButton.Reported += NextButton_Reported;
			_prevButton.Reported += PrevButton_Reported;
		}

		private void NextButton_Reported(object sender, EventArgs e)
		{
			_tutorialIndex++;
			// With 8 keys, pressing next on index 7 makes it 8, which marks the tutorial as shown,
			// turns the animator off and restores the buttons.
			if (_tutorialIndex >= _bodyTextKeys.Count)
			{
				ValneRen.PlayerPrefsAdapter.SetBool(_valneRenKey.Key, true);
				_animator.SetBool("on", false);

				ResetControlButtons();
			}
			else
			{
				if (!_prevButton.gameObject.activeSelf)
					_prevButton.gameObject.SetActive(true);

				_bodyText.text = ScriptLocalization.Get(_bodyTextKeys[_tutorialIndex]);
				_pageNumber.text = (_tutorialIndex + 1).ToString();
				_animator.SetTrigger("next");

				SetSpecialCaseOptions();
			}
		}

		private void StoreOriginalControlButtonConfig()
		{
			_controlPanelOriginalConfig = new List<bool>();
			for (int i = 0; i < _controlButtons.Count; i++)
				_controlPanelOriginalConfig.Add(_controlButtons[i].interactable);
		}

		private void PrevButton_Reported(object sender, EventArgs e)
		{
			_tutorialIndex--;
			// Clamped at zero: on the first page no text or trigger changes, and the prev button
			// stays hidden.
			if (_tutorialIndex < 0)
				_tutorialIndex = 0;
			else
			{
				_bodyText.text = ScriptLocalization.Get(_bodyTextKeys[_tutorialIndex]);
				_pageNumber.text = (_tutorialIndex + 1).ToString();
				_animator.SetTrigger("previous");

				SetSpecialCaseOptions();
			}

			_prevButton.gameObject.SetActive(_tutorialIndex == 0 ? false : true);
		}

		private void SetSpecialCaseOptions()
		{
			// Index 3 opens the control panel's edit state and any other index closes it; SetBool
			// runs only when the value actually changes.
			if (_tutorialIndex == 3 && !_controlPanelAnimator.GetBool("edit"))
				_controlPanelAnimator.SetBool("edit", true);
			else if (_tutorialIndex != 3 && _controlPanelAnimator.GetBool("edit"))
				_controlPanelAnimator.SetBool("edit", false);

			// Every button is disabled first, then indices 4, 5 and 6 each enable a single one,
			// which needs at least four entries in _controlButtons.
			for (int i = 0; i < _controlButtons.Count; i++)
				_controlButtons[i].interactable = false;
			
			if (_tutorialIndex == 4)
				_controlButtons[3].interactable = true;

			if (_tutorialIndex == 5)
				_controlButtons[0].interactable = true;

			if (_tutorialIndex == 6)
				_controlButtons[1].interactable = true;
		}

		void TutorialFinishedReporter_Reported(object sender, EventArgs e)
		{
			ValneRen.PlayerPrefsAdapter.SetBool(_valneRenKey.Key, true);
		}

		void HelpButton_Reported(object sender, EventArgs e)
		{
			StartTutorial();
		}

		private void ResetControlButtons()
		{
			// Needs _controlPanelOriginalConfig to have been filled with at least as many entries
			// as _controlButtons.
			for (int i = 0; i < _controlButtons.Count; i++)
				_controlButtons[i].interactable = _controlPanelOriginalConfig[i];
		}

		private void OnDestroy()
		{
			// Unity objects that are already destroyed compare equal to null, so their handlers
			// are skipped during teardown.
			if (_tutorialFinishedReporter != null)
				_tutorialFinishedReporter.Reported -= TutorialFinishedReporter_Reported;

			if (_nextButton != null)
				_nextButton.Reported -= NextButton_Reported;

			if (_prevButton != null)
				_prevButton.Reported -= PrevButton_Reported;

			if (_helpButton != null)
				_helpButton.Reported -= HelpButton_Reported;

			if (_sceneAnimatedInReporter != null)
				_sceneAnimatedInReporter.Reported -= SceneAnimatedInReporter_Reported;
		}
	}
}
