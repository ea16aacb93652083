/*
 * Turns the three rate-me dialog buttons into saved choices. Yes marks the app as rated and opens
 * the store, No marks it declined, and Remind saves nothing. All three hide the dialog by
 * deactivating this GameObject.
 */
using UnityEngine;

namespace RateMeDialog
{
    public class RateMeDialogButtonBehaviour : MonoBehaviour
    {
        [SerializeField]
        [Attributes.Require]
        private PersistentRateMeDialogDetailsProviderBehaviour _detailsProvider;

        [SerializeField]
        [Attributes.Require]
        private StoreLauncherProviderBehaviour _storeLauncherProvider;

        public void YesButton()
        {
            // The rated flag is set before the store opens, so the choice is kept even if
            // launching the store fails.
            _detailsProvider.HasRated = true;
            DisableDialog();
            _storeLauncherProvider.LaunchStore();
        }

        public void NoButton()
        {
            _detailsProvider.HasDeclined = true;
            DisableDialog();
        }

        public void RemindButton()
        {
            DisableDialog();
        }

        /// <summary>
        /// Deactivating the GameObject also stops this component, so a later show has to reactivate
        /// it.
        /// </summary>
        public void DisableDialog()
        {
            gameObject.SetActive(false);
        }
    }
}
