/*
 * Stores the launch count as an integer through PlayerPrefsAdapter under the selector's key; every
 * get and set goes straight to storage.
 */
using ValneRen;
using UnityEngine;

namespace RateMeDialog
{
	public class LaunchCountProviderBehaviour : MonoBehaviour, ILaunchCountProvider
	{
		[SerializeField] private SytavanPrefEnumSelector _playerPrefsKey;

		public int LaunchCount
		{
			get { return PlayerPrefsAdapter.GetInt(_playerPrefsKey.Key); }
			set { PlayerPrefsAdapter.SetInt(_playerPrefsKey.Key, value); }
		}
	}
}
