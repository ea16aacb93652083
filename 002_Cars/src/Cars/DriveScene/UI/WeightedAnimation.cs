/*
 * Serializable pair of an animation key and its relative weight, set in the inspector and read by
 * the weighted random picker.
 */
using System;
using UnityEngine;

namespace Cars.DriveScene.UI {
    [Serializable]
    public class WeightedAnimation {
        [SerializeField]
        private int _weight;
        [SerializeField]
        private string _animationKey;

        public int Weight {
            get {
                return _weight;
            }
        }

        public string AnimationKey {
            get {
                return _animationKey;
            }
        }
    }
}
