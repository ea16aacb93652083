/*
 * Connects inspector-configured pieces into a RateMeDialogShower and guards it with persisted user
 * choices. Evaluate does nothing once the user has rated or declined. Otherwise it hands off to
 * the shower, which is created lazily on first use, from the launch count provider, the dialog
 * window and the configured minimum launch count. Platform-specific showables can also be built,
 * using an Android alert or an iOS showable with the app id and prompt interval.
 */
using UnityEngine;

namespace RateMeDialog
{
	/// <summary>
    /// Entry Point to the RateMeDialog
    /// </summary>
    public class RateMeDialogShowerBehaviour : MonoBehaviour, IRateMeDialogShower
    {
        [Attributes.Require, SerializeField]
        private string _iosAppId = "some app id";

        [Attributes.Require, SerializeField]
        private LaunchCountProviderBehaviour _launchCountProvider;

        [Attributes.Require, SerializeField]
        private PersistentRateMeDialogDetailsProviderBehaviour _detailsProvider;

        [SerializeField, Attributes.Require]
        private RateMeDialogStringKeyStructure _iosStringKeys;

        [Attributes.Require, SerializeField]
        private RateMeDialogStringKeyStructure _androidStringKeys;

        [Attributes.Require, SerializeField]
        private int _minimumLaunchesBeforePrompt = 3;

        [Attributes.Require, SerializeField]
        private float _minimumHoursBetweenPrompts = 48;

        [SerializeField]
        private RateMeDialogShowableBehaviour _rateMeDialogWindow;

        /// <summary>
        /// Null until DialogShower is first read; always go through the property so the instance
        /// exists.
        /// </summary>
        private IRateMeDialogShower _dialogShower;

        private IRateMeDialogShower DialogShower
        {
            get
            {
                if (_dialogShower == null)
                    LazyInitializeShower();
                return _dialogShower;
            }
        }

        /// <summary>
        /// Setting this forces the shower to be created, and then replaces the inspector value of
        /// _minimumLaunchesBeforePrompt.
        /// </summary>
        public int MinimumLaunches
        {
            set
            {
                DialogShower.MinimumLaunches = value;
            }

        }

        private void LazyInitializeShower()
        {
            var behaviour = _rateMeDialogWindow;
            _dialogShower = new RateMeDialogShower(_launchCountProvider, behaviour);
            // The inspector value is copied only once, at creation, so later changes to the
            // serialized field do not reach an existing shower.
            _dialogShower.MinimumLaunches = _minimumLaunchesBeforePrompt;
        }

        private IShowable GetShowable()
        {
            // Any platform other than Android, including the editor and desktop, gets the iOS
            // showable.
            if (Application.platform == RuntimePlatform.Android)
                return GetAndroidShowable();
            else
                return GetIosShowable();
        }

        private AndroidRateMeDialogShowable GetAndroidShowable()
        {
            AndroidRateMeAlertable alerter = new AndroidRateMeAlertable();
            var showable = new AndroidRateMeDialogShowable(alerter, _detailsProvider);
            return showable;
        }

        private IosRateMeDialogShowable GetIosShowable()
        {
            var iosShowable = new IosRateMeDialogShowable();
            iosShowable.AppId = _iosAppId;
            // Fixed at 1 here; the launch threshold is applied elsewhere, not by this showable.
            iosShowable.MinimumLaunchCount = 1;
            iosShowable.HoursBetweenPrompts = _minimumHoursBetweenPrompts;
            return iosShowable;
        }

        public void Evaluate()
        {
            var details = _detailsProvider;
            // Both persisted flags block evaluation, so after Yes or No the dialog is never
            // considered again.
            if (!details.HasDeclined && !details.HasRated)
                DialogShower.Evaluate();
        }
    }
}
