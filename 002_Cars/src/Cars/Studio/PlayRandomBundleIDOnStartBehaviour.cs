/*
 * Once the animation manifest provider reports that its manifest has loaded, picks one random
 * entry from the category named by _manifestKey. The toy adapter then executes that entry's bundle
 * id as an animation profile. The handler is attached in Awake and removed in OnDestroy.
 */
using System.Collections.Generic;
using Cars.Animation;
using UnityEngine;
using Cars.ToyAdapter;

namespace Cars.Studio
{
    public class PlayRandomBundleIDOnStartBehaviour : MonoBehaviour
    {
        [SerializeField]
        string _manifestKey;

        List<AnimationManifestData> _manifestDataList;
        
        [SerializeField]
        AnimationManifestProviderBehaviour _animationManifestProvider;

        [SerializeField]
        LMQToyAdapterContainerBehaviour _toyAdapter;

        void Awake()
        {
            _manifestDataList = new List<AnimationManifestData>();
            _animationManifestProvider.ManifestLoaded += AnimationManifestProvider_ManifestLoaded;
        }
        
        void AnimationManifestProvider_ManifestLoaded (object sender, System.EventArgs e)
        {
            _manifestDataList = _animationManifestProvider.GetAnimationsByCategory(_manifestKey);

            // A null or empty category result plays nothing.
            if (_manifestDataList != null && _manifestDataList.Count > 0)
            {
                // Integer Random.Range excludes its upper bound, so with 4 entries the index is 0
                // to 3.
                _toyAdapter.ExecuteAnimationProfile((ushort)_manifestDataList[Random.Range(0, _manifestDataList.Count)].BundleId);
            }
        }

        void OnDestroy()
        {
            if (_animationManifestProvider != null)
            {
                _animationManifestProvider.ManifestLoaded -= AnimationManifestProvider_ManifestLoaded;
            }
        }
    }
}
