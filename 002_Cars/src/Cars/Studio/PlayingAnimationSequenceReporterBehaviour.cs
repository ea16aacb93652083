/*
 * Forwards the sequence player's PlayingAnimations event as this monitor's report, passing the
 * same event args, but only when the reported sequence holds at least one animation. The handler
 * is attached in Awake and detached in OnDestroy.
 */
using ModulePresentationV2;
using UnityEngine;

namespace Cars.Studio
{
    public class PlayingAnimationSequenceReporterBehaviour : AbstractMonitorBehaviour
    {
        [SerializeField]
        BundleIDSequencePlayerBehaviour _bundleIDSequencePlayer;
        
        void Awake()
        {
            _bundleIDSequencePlayer.PlayingAnimations += TimelineManager_PlayingAnimations;
        }
        
        void TimelineManager_PlayingAnimations (object sender, PlayingAnimationSequenceEventArgs e)
        {
            if (e.AnimationSequence.Count > 0)
            {
                OnReported(e);
            }
        }
        
        void OnDestroy()
        {
            if (_bundleIDSequencePlayer != null)
            {
                _bundleIDSequencePlayer.PlayingAnimations -= TimelineManager_PlayingAnimations;
            }
        }
    }
}
