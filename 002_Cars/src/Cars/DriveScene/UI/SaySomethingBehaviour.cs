/*
 * Plays a randomly chosen toy animation from a weighted list whenever PlayAnimation is called.
 * When the manifest provider reports that it has loaded, the handler maps each animation key in
 * the configured category to its bundle ID and totals the weights. PlayAnimation then picks a key
 * by weight, looks up its bundle ID and sends it to the toy adapter. A flag blocks new requests
 * until the adapter reports that the bundle has finished.
 */
using Cars.Animation;
using Cars.ToyAdapter;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Cars.DriveScene.UI {
    public class SaySomethingBehaviour : MonoBehaviour {
        [SerializeField]
        private AnimationManifestProviderBehaviour _manifestProvider;
        [SerializeField]
        private string _category;
        [SerializeField]
        private List<WeightedAnimation> _weightedAnimations = new List<WeightedAnimation>();
        [SerializeField]
        private LMQToyAdapterContainerBehaviour _toyAdapter;

        /// <summary>
        /// Filled only after the manifest loads, so PlayAnimation called before then finds no keys.
        /// Duplicate keys in the category make Add throw.
        /// </summary>
        private Dictionary<string, int> _bundleIDLookup = new Dictionary<string, int>();
        private System.Random _rnd = new System.Random();
        private int _totalWeight;
        private bool _animationPlaying = false;
        
        private void Awake() {
            _manifestProvider.ManifestLoaded += _manifestProvider_ManifestLoaded;
        }

        private void _manifestProvider_ManifestLoaded(object sender, System.EventArgs e) {
            List<AnimationManifestData> datas = _manifestProvider.GetAnimationsByCategory(_category);
            // Subscribing here rather than in Awake means completion events are only tracked once
            // a manifest is present.
            _toyAdapter.ExecuteAnimationBundleComplete += _toyAdapter_ExecuteAnimationBundleComplete;
            for(int i = 0; i < datas.Count; i++) {
                _bundleIDLookup.Add(datas[i].Key, datas[i].BundleId);
            }

            _totalWeight = _weightedAnimations.Sum(c => c.Weight);
        }

        private void _toyAdapter_ExecuteAnimationBundleComplete(object sender, EventArgs e) {
            if(_animationPlaying) {
                _animationPlaying = false;
            }
        }

        public void PlayAnimation() {
            // Ignores calls while a bundle is still running; the flag is cleared by the adapter's
            // completion event.
            if(_animationPlaying) { return; }
            string animationProfile = GetAnimation();
            _animationPlaying = true;
            // Every AnimationKey in the weighted list must exist in the manifest category, or the
            // indexer throws. The bundle ID is narrowed to ushort for the adapter.
            _toyAdapter.ExecuteAnimationProfile((ushort)_bundleIDLookup[animationProfile]);
        }

        /// <summary>
        /// Walks the list and subtracts each weight until the roll falls inside one. With weights
        /// 3, 5 and 2 (total 10), a roll of 6 skips the first (6 is not below 3, leaving 3) and
        /// picks the second (3 is below 5). The first entry is the fallback if no entry is picked.
        /// </summary>
        private string GetAnimation() {
            int rng = _rnd.Next(0, _totalWeight);
            WeightedAnimation rtn = _weightedAnimations[0];

            foreach(WeightedAnimation anim in _weightedAnimations) {
                if(rng < anim.Weight) {
                    rtn = anim;
                    break;
                }
                rng -= anim.Weight;
            }

            return rtn.AnimationKey;
        }
        
        private void OnDestroy() {
            if(_manifestProvider != null) {
                _manifestProvider.ManifestLoaded -= _manifestProvider_ManifestLoaded;
            }
        }
    }
}
