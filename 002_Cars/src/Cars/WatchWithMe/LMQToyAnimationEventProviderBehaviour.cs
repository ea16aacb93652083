/*
 * Plays toy animations in response to movie notifications. SetAnimationManifestKey builds a lookup
 * table of manifest entries for one category. Each NotificationDataUpdated event from the movie
 * event provider is matched by its animation key against that table. On a match, the entry's
 * BundleId is played on the toy controller and MovieEventLmqToyAnimationStarted is raised. The
 * handler reads the table, so SetAnimationManifestKey must run before the first notification
 * arrives. The subscription is made in Start and removed in OnDestroy.
 */
using Cars.Animation;
using I2.Loc;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cars.WatchWithMe
{
    public class LMQToyAnimationEventProviderBehaviour : MonoBehaviour
    {
        public event EventHandler<MovieEventLmqToyAnimationStartedEventArgs> MovieEventLmqToyAnimationStarted;
        [SerializeField]
        private MovieEventProviderBehaviour _movieEventProvider = null;
        [SerializeField]
        private LMQToyAnimationControllerContainerBehaviour _animationController = null;
        [SerializeField]
        private AnimationManifestProviderBehaviour _animationManifestProvider = null;

        private string _manifestKey;
        private Dictionary<string, AnimationManifestData> _manifestDataList;

        private void Start()
        {
            _movieEventProvider.NotificationDataUpdated += MovieEventProvider_NotificationDataUpdated;
        }

        public void SetAnimationManifestKey(string key)
        {
            // Passing the current key again keeps the existing table and does not query the
            // manifest provider a second time.
            if (_manifestKey != key)
            {
                _manifestKey = key;

                List<AnimationManifestData> manifestDataList = _animationManifestProvider.GetAnimationsByCategory(_manifestKey);

                // The table is rebuilt from scratch for each new key. Add throws if two entries in
                // one category share a Key.
                _manifestDataList = new Dictionary<string, AnimationManifestData>();
                for (int i = 0; i < manifestDataList.Count; i++)
                {
                    _manifestDataList.Add(manifestDataList[i].Key, manifestDataList[i]);
                }
            }
        }

        private void MovieEventProvider_NotificationDataUpdated(object sender, NotificationSentEventArgs e)
        {
            // Notifications whose animation key is not in the current category are ignored.
            if (_manifestDataList.ContainsKey(e.EventData.AnimationKey))
            {
                var animationData = _manifestDataList[e.EventData.AnimationKey];
                Debug.Log("EVENT RECOGNIZED PLAYING: " + e.EventData.AnimationKey + " BundleID: " + (ushort)animationData.BundleId);
                PlayAnimation((ushort)animationData.BundleId);
            }
        }

        private void PlayAnimation(ushort animationId)
        {
            _animationController.PlayAnimation(animationId, false);
            // Raised only after the controller call returns, with the same id that was passed to
            // it.
            MovieEventLmqToyAnimationStarted.Raise(this, new MovieEventLmqToyAnimationStartedEventArgs()
            {
                AnimationId = animationId,
            });
        }

        private void OnDestroy()
        {
            // Unity's null check also catches a provider that is unassigned or already destroyed,
            // so the unsubscribe is skipped in those cases.
            if (_movieEventProvider != null)
            {
                _movieEventProvider.NotificationDataUpdated -= MovieEventProvider_NotificationDataUpdated;
            }
        }
    }
}
