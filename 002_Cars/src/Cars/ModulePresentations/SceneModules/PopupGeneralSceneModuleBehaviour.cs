/*
 * Controls a general popup whose visibility follows a bool on its animator. TurnOn sets the bool
 * to true, and TurnOff stores a dismiss code and sets it to false. The actual dismissal waits for
 * a separate monitor to report; the report handler then calls the inherited Dismiss with the
 * stored code. Header and Message are write-only setters for the UI texts. The button and label
 * properties expose the serialized references so a factory can show, hide or relabel them.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Cars.ModulePresentations.SceneModules
{
    public class PopupGeneralSceneModuleBehaviour : AbstractSceneModuleBehaviour
    {
		[SerializeField]
		Animator _animator;
        [SerializeField]
        string _onBoolName = "on";
        [SerializeField]
        ModulePresentationV2.AbstractMonitorBehaviour _offReporter;

        [SerializeField]
        Text _headerText;
        [SerializeField]
        Text _messageText;
        [SerializeField]
        Button _continueButton;
        [SerializeField]
        Button _cancelButton;
        [SerializeField]
        Button _closeButton;
        [SerializeField]
        Text _continueButtonText;
        [SerializeField]
        Text _cancelButtonText;

        /// <summary>
        /// Holds the code from TurnOff until the monitor reports, because the report itself carries
        /// no code.
        /// </summary>
        int _dismissCode;

        public string Header
        {
            set
            {
                _headerText.text = value;
            }
        }

        public string Message
        {
            set
            {
                _messageText.text = value;
            }
        }

        public Button ContinueButton
        {
            get
            {
                return _continueButton;
            }
            set
            {
                _continueButton = value;
            }
        }

        public Button CancelButton
        {
            get
            {
                return _cancelButton;
            }
            set
            {
                _cancelButton = value;
            }
        }

        public Button CloseButton
        {
            get
            {
                return _closeButton;
            }
            set
            {
                _closeButton = value;
            }
        }

        public Text ContinueButtonText
        {
            get
            {
                return _continueButtonText;
            }
            set
            {
                _continueButtonText = value;
            }
        }

        public Text CancelButtonText
        {
            get
            {
                return _cancelButtonText;
            }
            set
            {
                _cancelButtonText = value;
            }
        }

        public void TurnOn()
        {
            // The popup acts only when it is currently off, so calling TurnOn on an open popup
            // does nothing.
            if (!_animator.GetBool(_onBoolName))
            {
                // Removing the handler before adding it keeps one subscription when the popup is
                // shown more than once.
                _offReporter.Reported -= _offReporter_Reported;
                _offReporter.Reported += _offReporter_Reported;
                _animator.SetBool(_onBoolName, true);
            }
        }

        public void TurnOff(int dismissCode = 0)
        {
            // The code is stored even if the popup is already off, so a later report uses the most
            // recent value.
            _dismissCode = dismissCode;
            if (_animator.GetBool(_onBoolName))
            {
                _animator.SetBool(_onBoolName, false);
            }
        }

        void _offReporter_Reported (object sender, System.EventArgs e)
        {
            Dismiss(_dismissCode);
        }

        void OnDestroy()
        {
            // This check allows for a monitor that is unassigned or already destroyed.
            if (_offReporter != null)
            {
                _offReporter.Reported -= _offReporter_Reported;
            }
        }
    }
}
