/*
 * Drives a paged tutorial through an Animator. StartTutorial resets to step 0, fires a trigger
 * named after the tutorial type and sets the "on" bool; the next and previous monitors then move
 * the step, update the one-based step label and raise events that another component uses to change
 * the text. NumberOfSteps, TutorialType and ValneRenKey are not serialized and must be assigned
 * before StartTutorial runs, because the start and the final Next both read them. A static field
 * exposes the instance that started most recently.
 */
using UnityEngine;
using ModulePresentationV2;
using System;
using UnityEngine.UI;
using I2.Loc;
using ValneRen;

namespace Cars.TutorialSystem
{
    /// <summary>
    /// Steps through a tutorial of NumberOfSteps pages; finishing the last page stores the
    /// completion flag under ValneRenKey.
    /// </summary>
    public class TutorialControllerBehaviour : MonoBehaviour 
    {
        [SerializeField]
        private Animator _tutorialAnimator;
        [SerializeField]
        private AbstractMonitorBehaviour _nextReporter;
        [SerializeField]
        private AbstractMonitorBehaviour _prevReporter;
        [SerializeField]
        private Text _headerText;
        [SerializeField]
        private Text _descriptionText;
        [SerializeField]
        private Text _stepNumber;
        
        /// <summary>
        /// Assigned from outside through NumberOfSteps; it is zero until set, and then the first
        /// Next ends the tutorial.
        /// </summary>
        private int _numberOfSteps;
        private TutorialType _tutorialType;

        private SytavanPrefEnumSelector _valneRenKey;


        /// <summary>
        /// Zero-based; the step label always shows this value plus one.
        /// </summary>
        private int _currentStep;
        public int CurrentStep
        {
            get { return _currentStep; }
        }

        public int NumberOfSteps
        {
            get { return _numberOfSteps; }
            set { _numberOfSteps = value; }
        }

        public string Header
        {
            get { return _headerText.text; }
            set { _headerText.text = value; }
        }

        public string Description
        {
            get { return _descriptionText.text; }
            set { _descriptionText.text = value; }
        }

        /// <summary>
        /// Holds the last controller whose StartTutorial ran.
        /// </summary>
        private static TutorialControllerBehaviour _currentTutorial;
        public static TutorialControllerBehaviour CurrentTutorial
        {
            get { return _currentTutorial; }
        }

        public event EventHandler<EventArgs> TutorialStarted;

        public event EventHandler<EventArgs> TutorialStopped;

        public TutorialType TutorialType
        {
            get { return _tutorialType; }
            set { _tutorialType = value; }
        }

        public SytavanPrefEnumSelector ValneRenKey
        {
            get { return _valneRenKey; }
            set { _valneRenKey = value; }
        }

        public event EventHandler<EventArgs> NextButtonClicked;

        public event EventHandler<EventArgs> PrevButtonClicked;

        void Awake()
        {
            _nextReporter.Reported += NextReporter_Reported;
            _prevReporter.Reported += PrevReporter_Reported;
        }

        public void StartTutorial()
        {
            _currentTutorial = this;
            _currentStep = 0;
            // The trigger name is the enum member's name, so the animator needs a trigger for each
            // tutorial type used.
            _tutorialAnimator.SetTrigger(_tutorialType.ToString());
            _tutorialAnimator.SetBool("on", true);
            _stepNumber.text = (_currentStep + 1).ToString();
            TutorialStarted.Raise();
        }

        private void EndTutorial()
        {
            _tutorialAnimator.SetBool("on", false);
            
            // Writes the completion flag that the load reporter reads to skip the tutorial on the
            // next scene load.
            PlayerPrefsAdapter.SetBool(_valneRenKey.Key, true);

            TutorialStopped.Raise();
        }

        void NextReporter_Reported(object sender, EventArgs e)
        {
            _currentStep++;
            // With 3 steps, Next from step 2 makes the step 3, which ends the tutorial; the step
            // stays at 3 and NextButtonClicked is not raised.
            if(_currentStep >= _numberOfSteps)
            {
                EndTutorial();
            }
            else
            {
                // The label is updated before NextButtonClicked is raised, and listeners read
                // CurrentStep already advanced.
                _stepNumber.text = (_currentStep + 1).ToString();
                _tutorialAnimator.SetTrigger("next");

                NextButtonClicked.Raise();
            }
        }

        void PrevReporter_Reported(object sender, EventArgs e)
        {
            _currentStep--;
            // At step 0 the decrement is undone, so no animation plays and PrevButtonClicked is
            // not raised.
            if (_currentStep < 0)
            {
                _currentStep = 0;
            }
            else
            {
                _tutorialAnimator.SetTrigger("previous");
                _stepNumber.text = (_currentStep + 1).ToString();
                PrevButtonClicked.Raise();
            }
        }

        void OnDestroy()
        {
            if (_nextReporter != null)
            {
                _nextReporter.Reported -= NextReporter_Reported;
            }
            if (_prevReporter != null)
            {
                _prevReporter.Reported -= PrevReporter_Reported;
            }
        }
    }
}
