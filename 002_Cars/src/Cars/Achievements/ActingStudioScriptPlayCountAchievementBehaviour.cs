/*
 * Counts studio script plays toward achievements and stores each one's progress as a fraction
 * under its key in PlayerPrefs. Start drops requirements whose stored progress is already complete
 * and restores play counts for the rest. It disables itself if none remain; otherwise it
 * subscribes to the sequence player. Each generated sequence is copied. When a script finishes,
 * its sequence is compared with the previously finished one to decide whether this play was a
 * repeat, and then the counts are raised. Once every requirement is met, the component disables
 * itself and unsubscribes.
 */
namespace Cars.Achievements
{
    using System;
    using System.Collections.Generic;
    using Cars.Studio;
    using Cars.Utils;
    using ValneRen;
    using UnityEngine;

    public class ActingStudioScriptPlayCountAchievementBehaviour : AbstractAchievementReporter
    {
        [SerializeField]
        private List<ScriptPlayCountRequirement> _requirements;

        [SerializeField]
        private BundleIDSequencePlayerBehaviour _sequencePlayer;

        /// <summary>
        /// Null until the first script finishes, so the first play is never counted as a repeat.
        /// </summary>
        private List<ushort> _prevSequence;

        private List<ushort> _currentSequence;

        public override event EventHandler<StringEventArgs> AchievementEarned;

        private void Start()
        {
            this.PurgeRequirements();

            if (this._requirements.Count == 0)
            {
                this.enabled = false;
                return;
            }

            this.RegisterScriptPlayer();
        }

        private void _sequencePlayer_NewSequenceGenerated(object sender, PlayingAnimationSequenceEventArgs e)
        {
            this._currentSequence = new List<ushort>(e.AnimationSequence);
        }

        private void _sequencePlayer_ScriptFinished(object sender, EventArgs e)
        {
            bool repeated = this._prevSequence != null && this.SequencesMatch(this._currentSequence, this._prevSequence);

            this.UpdateRequirementPlayCounts(repeated);

            this._prevSequence = new List<ushort>(this._currentSequence);
        }

        private bool SequencesMatch(List<ushort> seqA, List<ushort> seqB)
        {
            // Sequences match only when they have equal length and equal values at every index.
            if (seqA.Count != seqB.Count)
            {
                return false;
            }

            for (int i = 0; i < seqA.Count; i++)
            {
                if (seqA[i] != seqB[i])
                {
                    return false;
                }
            }

            return true;
        }

        private void UpdateRequirementPlayCounts(bool repeated)
        {
            // Walks backwards so RemoveAt does not skip the next requirement.
            for (int i = this._requirements.Count - 1; i >= 0; i--)
            {
                // Repeat requirements count only plays whose sequence equals the one finished
                // before.
                if (this._requirements[i].IsRepeatRequirement && !repeated)
                {
                    continue;
                }

                this._requirements[i].CurrentPlayCount++;
                // With Target 5, the fourth play gives 4 / 5 = 0.8. The fifth play gives 1.0 and
                // removes the requirement.
                float percentFilled = (float)this._requirements[i].CurrentPlayCount / (float)this._requirements[i].Target;
                PlayerPrefs.SetFloat(this._requirements[i].AchievementKey, percentFilled);
                if (percentFilled >= 1f)
                {
                    this._requirements.RemoveAt(i);
                }
            }

            if (this._requirements.Count == 0)
            {
                this.enabled = false;
                this.UnregisterScriptPlayer();
            }
        }

        private void RegisterScriptPlayer()
        {
            this._sequencePlayer.NewSequenceGenerated += this._sequencePlayer_NewSequenceGenerated;
            this._sequencePlayer.ScriptFinished += this._sequencePlayer_ScriptFinished;
        }

        private void UnregisterScriptPlayer()
        {
            if (this._sequencePlayer != null)
            {
                this._sequencePlayer.NewSequenceGenerated -= this._sequencePlayer_NewSequenceGenerated;
                this._sequencePlayer.ScriptFinished -= this._sequencePlayer_ScriptFinished;
            }
        }

        private void PurgeRequirements()
        {
            for (int i = this._requirements.Count - 1; i >= 0; i--)
            {
                float percentComplete = ValneRen.PlayerPrefsAdapter.GetFloat(this._requirements[i].AchievementKey);
                if (percentComplete >= 1f)
                {
                    this._requirements.RemoveAt(i);
                }
                else
                {
                    // Rebuilds the count from the stored fraction, truncated: 0.8 with Target 5
                    // gives 4.
                    this._requirements[i].CurrentPlayCount = (int)(percentComplete * this._requirements[i].Target);
                }
            }
        }

        private void OnDestroy()
        {
            this.UnregisterScriptPlayer();
        }
    }

    /// <summary>
    /// One achievement's target play count, and whether only repeated scripts count toward it.
    /// </summary>
    [Serializable]
    public class ScriptPlayCountRequirement
    {
        [SytavanPref]
        public string AchievementKey;
        public int Target;
        public bool IsRepeatRequirement;

        /// <summary>
        /// Runtime counter, restored in PurgeRequirements rather than edited in the inspector.
        /// </summary>
        [HideInInspector]
        public int CurrentPlayCount;
    }
}
