/*
 * Drives a connection button's animator and a separate description animator. GoToState sets one
 * state bool true and the rest false. New description text goes through a handshake: if the
 * description is showing different text, the text becomes pending and the description is turned
 * off; when the off-reporter fires the pending text is applied and shown again, and when the
 * on-reporter fires it turns off again if the pending text changed meanwhile. OnDestroy resets the
 * button to its On state before unsubscribing.
 */
using UnityEngine;
using System;
using ModulePresentationV2;
using UnityEngine.UI;
using Cars.Driving;

namespace Cars.UI.ConnectionUI
{
	public class ConnectionButtonAnimatorController : MonoBehaviour 
	{
		[SerializeField]
		private Animator _animator;
        [SerializeField]
        private Animator _descAnimator;
        [SerializeField]
        private Text _descriptionText;

        [SerializeField]
        private AbstractMonitorBehaviour _descOnReporter;
        [SerializeField]
        private AbstractMonitorBehaviour _descOffReporter;

        /// <summary>
        /// Text waiting to be shown after the description finishes hiding; empty means stay hidden.
        /// </summary>
        private string _pendingDesc;

        private ConnectionButtonState _buttonState;

		/// <summary>
		/// Each of these names is set with SetBool, so the animator needs bool parameters of these
		/// names.
		/// </summary>
		[SerializeField]
		private string _onBoolName = "on";
		[SerializeField]
		private string _pressTriggerName = "press";
		[SerializeField]
		private string _startTriggerName = "start";
		[SerializeField]
		private string _redTriggerName = "red";
		[SerializeField]
		private string _yellowTriggerName = "yellow";
		[SerializeField]
		private string _blueTriggerName = "blue";

        void Awake()
        {
            Subscribe();
        }

		void Start()
		{
			_animator.SetBool(_onBoolName, true);
            _descriptionText.text = string.Empty;
            _descAnimator.SetBool("on", true);
		}

		public void GoToState(ConnectionButtonState state)
		{
			// Exactly one flag is true for the five colored or action states, e.g. Yellow sets
			// only the yellow bool; On clears all five.
			var blue = state == ConnectionButtonState.Blue;
			var yellow = state == ConnectionButtonState.Yellow;
			var red = state == ConnectionButtonState.Red;
			var press = state == ConnectionButtonState.Press;
			var start = state == ConnectionButtonState.Start;
			_animator.SetBool(_blueTriggerName, blue);
            _animator.SetBool(_yellowTriggerName, yellow);
            _animator.SetBool(_redTriggerName, red);
            _animator.SetBool(_pressTriggerName, press);
            _animator.SetBool(_startTriggerName, start);

            _buttonState = state;
		}

		public void Reset()
		{
			GoToState(ConnectionButtonState.On);
			_animator.SetBool(_onBoolName, true);
            _descriptionText.text = string.Empty;
            _descAnimator.SetBool(_onBoolName, true);
		}

        public void SetDescription(string text)
        {
            // When the description is hidden the text can change immediately with no fade-out.
            if (!_descAnimator.GetBool("on"))
            {
                _pendingDesc = text;
                _descriptionText.text = text;

                _descAnimator.SetBool("on", true);
            }
            else
            {
                // Showing the same text again does nothing; a different text waits for the
                // off-report to swap it in.
                if (_descriptionText.text != text)
                {
                    _pendingDesc = text;
                    _descAnimator.SetBool("on", false);
                }
            }
        }

        public void TurnOffDescription()
        {
            // Clearing the pending text makes the off-report leave the description hidden.
            _pendingDesc = string.Empty;
            _descAnimator.SetBool("on", false);
        }

        void HandleDescOff(object sender, EventArgs e)
        {
            // Only the off-reporter's event applies a pending text, so SetDescription on a visible
            // description relies on that reporter firing.
            if (!string.IsNullOrEmpty(_pendingDesc))
            {
                _descriptionText.text = _pendingDesc;
                _descAnimator.SetBool("on", true);
            }
        }

        void HandleDescOn(object sender, EventArgs e)
        {
            // Catches text requested while the description was fading in, so the latest request is
            // shown after another off and on cycle.
            if (_descriptionText.text != _pendingDesc)
            {
                _descAnimator.SetBool("on", false);
            }
        }

        void Subscribe()
        {
            _descOffReporter.Reported += HandleDescOff;
            _descOnReporter.Reported += HandleDescOn;
        }

        void Unsubscribe()
        {
            if (_descOffReporter != null)
            {
                _descOffReporter.Reported -= HandleDescOff;
            }

            if (_descOnReporter != null)
            {
                _descOnReporter.Reported -= HandleDescOn;
            }
        }

        void OnDestroy()
        {
            Reset();
            Unsubscribe();
        }
	}
}
