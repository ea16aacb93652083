/*
 * Keeps the rated and declined flags as booleans through PlayerPrefsAdapter, each under its own
 * selected key; every read and write goes straight to storage, so consumers such as
 * AndroidRateMeDialogShowable see the stored values.
 */
using ValneRen;
using UnityEngine;

namespace RateMeDialog
{
    public class PersistentRateMeDialogDetailsProviderBehaviour : MonoBehaviour, IRateMeDetailsProvider
    {
        [SerializeField] private SytavanPrefEnumSelector _declinedPrefKey;
        [SerializeField] private SytavanPrefEnumSelector _appRatedPrefKey;

        public bool HasDeclined
        {
            get { return PlayerPrefsAdapter.GetBool(_declinedPrefKey.Key); }
            set { PlayerPrefsAdapter.SetBool(_declinedPrefKey.Key, value); }
        }

        public bool HasRated
        {
            get { return PlayerPrefsAdapter.GetBool(_appRatedPrefKey.Key); }
            set { PlayerPrefsAdapter.SetBool(_appRatedPrefKey.Key, value); }
        }
    }
}
