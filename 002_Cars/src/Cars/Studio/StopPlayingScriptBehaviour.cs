/*
 * Handles the stop button by setting the blackboard's play bool to false and its stop bool to
 * true, then turning the animator's spinner bool on. The spinner is turned off again when the
 * bundle player next reports AnimationFinished.
 */
using NodeCanvas.Framework;
using ModulePresentationV2;
using UnityEngine;

namespace Cars.Studio
{
    public class StopPlayingScriptBehaviour : MonoBehaviour
    {
        [SerializeField]
        Blackboard _blackboard;

        [SerializeField]
        string _blackboardStopBoolName;

        [SerializeField]
        string _blackboardPlayBoolName;

        [SerializeField]
        Animator _animator;

        [SerializeField]
        string _animatorSpinnerBoolName;

        [SerializeField]
        BundleIDSequencePlayerBehaviour _bundlePlayer;

        [SerializeField]
        AbstractMonitorBehaviour _stopButton;

        void Awake()
        {
            _stopButton.Reported += StopButton_Reported;
        }

        void StopButton_Reported (object sender, System.EventArgs e)
        {
            _blackboard.SetValue(_blackboardPlayBoolName, false);
            _blackboard.SetValue(_blackboardStopBoolName, true);
            _animator.SetBool(_animatorSpinnerBoolName, true);
            // The handler is attached on each press and removed on the first finish, so the
            // spinner is cleared once per stop.
            _bundlePlayer.AnimationFinished += BundlePlayer_AnimationFinished;
        }

        void BundlePlayer_AnimationFinished (object sender, System.EventArgs e)
        {
            _animator.SetBool(_animatorSpinnerBoolName, false);
            _bundlePlayer.AnimationFinished -= BundlePlayer_AnimationFinished;
        }

        void OnDestroy()
        {
            if (_stopButton != null)
            {
                _stopButton.Reported -= StopButton_Reported;
            }

            if (_bundlePlayer != null)
            {
                // Removing a handler that is not attached does nothing, so this has no effect when
                // no stop is pending.
                _bundlePlayer.AnimationFinished -= BundlePlayer_AnimationFinished;
            }
        }
    }
}
