using UnityEngine;
using Cars.Animation;

namespace Cars.GameEvent {
    /// <summary>
    /// Coordinates toy animations so that only one plays at a time; triggers that arrive while one
    /// is playing are dropped, not queued.
    /// </summary>
    public class GameEventToyAnimationManagerBehaviour : MonoBehaviour {
        #region declarations

        [SerializeField]
        private AnimationManifestProviderBehaviour _manifestProvider;

        [SerializeField]
        private GameEventToyAnimationBehaviour[] _animations;

        private GameEventToyAnimationBehaviour _activeAnimationReaction;
        #endregion

        #region MonoBehaviour Methods
        /// <summary>
        /// The manifest is generated here when not yet loaded, so it is ready before any reaction
        /// can ask to play.
        /// </summary>
        private void Awake() {
            if (!_manifestProvider.ManifestFullyLoaded) {
                _manifestProvider.GenerateManifest();
            }

            RegisterAnimationReactions();
        }

        /// <summary>
        /// For each of the animation reactions we want to listen to the events they trigger.
        /// </summary>
        private void RegisterAnimationReactions() {
            for (int index = 0; index < _animations.Length; index++) {
                _animations[index].EventTriggered += Handle_EventTriggered;
            }
        }

        /// <summary>
        /// If we have any registered animation reactions, remove the EventTriggered event handler from each.
        /// </summary>
        private void UnRegisterAnimationReactions() {
            // Only the currently playing reaction holds the finished handler, so it is the only
            // one that needs unhooking.
            if (_activeAnimationReaction != null) {
                _activeAnimationReaction.AnimationFinished -= _activeAnimationReaction_AnimationFinished;
            }

            for (int index = 0; index < _animations.Length; index++) {
                // Entries may already be destroyed during scene teardown, so null ones are
                // skipped.
                if (_animations[index] != null) {
                    _animations[index].EventTriggered -= Handle_EventTriggered;
                }
            }
        }

        /// <summary>
        /// We can only play a single animation at a time. Here we check to see if there is an active animation, if there isn't, we grab the animation and play it.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Handle_EventTriggered(object sender, System.EventArgs e) {
            if (_activeAnimationReaction != null) {
                return;
            }

            // A sender that is not a GameEventToyAnimationBehaviour leaves the field null, so
            // nothing plays and the manager stays free.
            _activeAnimationReaction = sender as GameEventToyAnimationBehaviour;

            if (_activeAnimationReaction != null) {
                // The finished handler is hooked before playing, so an animation that finishes
                // straight away still frees the slot.
                _activeAnimationReaction.AnimationFinished += _activeAnimationReaction_AnimationFinished;
                _activeAnimationReaction.PlayAnimation(_manifestProvider);
            }
        }

        /// <summary>
        /// Once an aniamtion is complete, we need to clear out any reference to it so another animation can be played.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _activeAnimationReaction_AnimationFinished(object sender, System.EventArgs e) {
            // Unhooking before clearing the field keeps a reaction that plays again from
            // collecting a second handler.
            if (_activeAnimationReaction != null) {
                _activeAnimationReaction.AnimationFinished -= _activeAnimationReaction_AnimationFinished;
            }

            _activeAnimationReaction = null;
        }

        private void OnDestroy() {
            UnRegisterAnimationReactions();
        }
        #endregion
    }
}
