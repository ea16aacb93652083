/*
 * Highlights the script-list entry whose animation is playing during a sequence run. Each
 * PlayingAnimations event takes the entry at the running index, sets its "playing" flag, advances
 * the index, and subscribes once to AnimationFinished to clear that flag. Script completion and
 * the stop button both reset the index to zero and clear the current entry's flag.
 */
using System;
using Cars.UI.Draggable;
using UnityEngine;
using UnityEngine.UI;

namespace Cars.Studio
{
    public class CurrentlyPlayingLineVisualizerBehaviour : MonoBehaviour
    {
        #region Fields

        [SerializeField]
        private BundleIDSequencePlayerBehaviour _bundleSequencePlayer;

        [SerializeField]
        private DraggableObjectContainerReorderableListBehaviour _scriptList;

        [SerializeField]
        private ModulePresentationV2.AbstractMonitorBehaviour _stopButton;

        private DraggableAnimationEventBehaviour _currentDraggable;

        /// <summary>
        /// Position in the script list of the next entry to light; steps are taken to arrive in
        /// list order, one per entry, so it must stay below the list's count.
        /// </summary>
        private int _currentIndex;

        #endregion Fields

        #region Unity Callbacks

        private void Awake()
        {
            _bundleSequencePlayer.PlayingAnimations += BundleSequencePlayer_PlayingAnimations;
            _bundleSequencePlayer.ScriptFinished += BundleSequencePlayer_ScriptFinished;
            _stopButton.Reported += StopButton_Reported;
        }

        #endregion Unity Callbacks

        #region Handler Methods

        private void BundleSequencePlayer_PlayingAnimations(object sender, PlayingAnimationSequenceEventArgs e)
        {
            _currentDraggable = _scriptList.DraggableObjects[_currentIndex].GetComponent<DraggableAnimationEventBehaviour>();
            // Attached per step and detached in its handler, so each finish clears only the entry
            // lit for that step.
            _bundleSequencePlayer.AnimationFinished += BundleSequencePlayer_AnimationFinished;
            _currentDraggable.Animator.SetBool("playing", true);
            _currentIndex++;
        }

        private void BundleSequencePlayer_AnimationFinished(object sender, EventArgs e)
        {
            _bundleSequencePlayer.AnimationFinished -= BundleSequencePlayer_AnimationFinished;
            _currentDraggable.Animator.SetBool("playing", false);
        }

        private void BundleSequencePlayer_ScriptFinished(object sender, EventArgs e)
        {
            // Resetting lets the next run start lighting from the first entry.
            _currentIndex = 0;

            _bundleSequencePlayer.AnimationFinished -= BundleSequencePlayer_AnimationFinished;
            _currentDraggable.Animator.SetBool("playing", false);
        }

        private void StopButton_Reported(object sender, EventArgs e)
        {
            _currentIndex = 0;

            _bundleSequencePlayer.AnimationFinished -= BundleSequencePlayer_AnimationFinished;
            // A stop can arrive before any step has played, when no entry has been lit yet.
            if (_currentDraggable != null)
            {
                _currentDraggable.Animator.SetBool("playing", false);
            }
        }

        #endregion Handler Methods

        #region IDisposable

        private void OnDestroy()
        {
            if (_bundleSequencePlayer != null)
            {
                _bundleSequencePlayer.PlayingAnimations -= BundleSequencePlayer_PlayingAnimations;
                _bundleSequencePlayer.AnimationFinished -= BundleSequencePlayer_AnimationFinished;
                _bundleSequencePlayer.ScriptFinished -= BundleSequencePlayer_ScriptFinished;
            }

            if (_stopButton != null)
            {
                _stopButton.Reported -= StopButton_Reported;
            }
        }

        #endregion IDisposable
    }
}
