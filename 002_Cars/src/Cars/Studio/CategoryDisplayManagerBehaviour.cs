/*
 * Switches the category shown in a content panel. A toggle reports a manifest key. If the key
 * differs from the current one, the toggles are locked, listeners are told, and the animator's
 * "refresh" flag is set. When the begin-refresh state reports its exit, the populator fills the
 * panel for the stored key. When population finishes, the flag is cleared and the title is looked
 * up from the key pairs. The toggles unlock only after the end-refresh monitor reports, and each
 * reporter subscription lasts for one switch and is removed in its own handler.
 */
using Cars.Animation;
using Cars.AnimatorUtilities;
using I2.Loc;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Cars.Studio
{
    public class CategoryDisplayManagerBehaviour : MonoBehaviour
    {
        #region Events

        /// <summary>
        /// Raised before the refresh animation starts, while the previous category's content is
        /// still in place.
        /// </summary>
        public event EventHandler<EventArgs> CategoriesToggled;

        #endregion Events

        #region Fields

        [SerializeField]
        private CategoryContentPopulatorBehaviour _contentPopulator;

        [SerializeField]
        private Animator _animator;

        [SerializeField]
        private List<SendManifestKeyOnToggledOnBehaviour> _toggles;

        [SerializeField]
        private ReportOnAnimatorStateExitedBehaviour _onStateActive;

        [SerializeField]
        private ReportOnAnimatorStateExitedBehaviour _beginRefreshExited;

        [SerializeField]
        private ModulePresentationV2.AbstractMonitorBehaviour _endRefreshExited;

        [SerializeField]
        private AnimationManifestProviderBehaviour _animationManifest;

        /// <summary>
        /// Maps manifest keys to title localization keys; the first pair whose manifest key matches
        /// the current key supplies the title.
        /// </summary>
        [SerializeField]
        private List<CategoryKeyTitleKeyPair> _keyPairs;

        [SerializeField]
        private Text _titleField;

        [SerializeField]
        private List<Toggle> _categoryToggles;

        /// <summary>
        /// Starts empty, so the first non-empty key triggers a refresh; selecting the key already
        /// shown does nothing.
        /// </summary>
        public string _currentManifestKey = string.Empty;

        #endregion Fields

        #region Unity Callbacks

        private void Awake()
        {
            foreach (SendManifestKeyOnToggledOnBehaviour toggle in _toggles)
            {
                toggle.ManifestKeyUpdated += Toggle_ManifestKeyUpdated;
            }
        }

        #endregion Unity Callbacks

        #region Toggling Categories

        private void Toggle_ManifestKeyUpdated(object sender, ManifestKeyUpdatedEventArgs e)
        {
            if (e.ManifestKey != _currentManifestKey)
            {
                // Locking the toggles keeps a second switch from subscribing these handlers again
                // before the current refresh cycle ends.
                SetTogglesInteractibility(false);
                _beginRefreshExited.Reported += BeginRefreshExited_Reported;
                _endRefreshExited.Reported += RefreshFinishedReporter_Reported;

                CategoriesToggled.Raise();

                _animator.SetBool("refresh", true);

                // Stored here because the populate step runs later, from the animator callback,
                // and loads whatever key is stored at that moment.
                _currentManifestKey = e.ManifestKey;
            }
        }

        #region Animator Handler

        private void BeginRefreshExited_Reported(object sender, System.EventArgs e)
        {
            _beginRefreshExited.Reported -= BeginRefreshExited_Reported;
            // Subscribed per refresh and removed in its handler, so a later population unrelated
            // to a switch doesn't reset the animator.
            _contentPopulator.FinishedPopulating += ContentPopulator_FinishedPopulating;

            _contentPopulator.PopulateContent(_currentManifestKey);
        }

        private void ContentPopulator_FinishedPopulating(object sender, EventArgs e)
        {
            _animator.SetBool("refresh", false);
            _contentPopulator.FinishedPopulating -= ContentPopulator_FinishedPopulating;

            // At least one pair must match the current key, or indexing the resulting list throws.
            List<string> localizationKeys = _keyPairs.Where(key => key._categoryManifestKey == _currentManifestKey)
                                                        .Select(arg => arg._categopryLocalizationKey).ToList();
            _titleField.text = ScriptLocalization.Get(localizationKeys[0]);
        }

        private void SetTogglesInteractibility(bool value)
        {
            foreach (Toggle toggle in _categoryToggles)
            {
                toggle.interactable = value;
            }
        }

        private void RefreshFinishedReporter_Reported(object sender, System.EventArgs e)
        {
            _endRefreshExited.Reported -= RefreshFinishedReporter_Reported;

            SetTogglesInteractibility(true);
        }

        #endregion Animator Handler

        #endregion Toggling Categories

        #region IDisposable

        private void OnDestroy()
        {
            // The null checks skip references that are unassigned or already destroyed during
            // teardown.
            foreach (var toggle in _toggles)
            {
                if (toggle != null)
                {
                    toggle.ManifestKeyUpdated -= Toggle_ManifestKeyUpdated;
                }
            }

            if (_beginRefreshExited != null)
            {
                _beginRefreshExited.Reported -= BeginRefreshExited_Reported;
            }

            if (_contentPopulator != null)
            {
                _contentPopulator.FinishedPopulating -= ContentPopulator_FinishedPopulating;
            }
        }

        #endregion IDisposable
    }

    [System.Serializable]
    public class CategoryKeyTitleKeyPair
    {
        [SerializeField]
        public string _categopryLocalizationKey;

        [SerializeField]
        public string _categoryManifestKey;
    }
}
