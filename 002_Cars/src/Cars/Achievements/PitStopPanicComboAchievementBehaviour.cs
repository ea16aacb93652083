/*
 * Watches combo events from the repair icon matcher and marks combo achievements whose repair type
 * and combo size both match. Start drops parameters whose key already holds 1 or more. If any
 * remain, it subscribes to ComboApplied. Each match raises AchievementEarned with the key and then
 * writes 1 to that key.
 */
using Cars.PitStopPanic;
using Cars.Utils;
using Cars.Utils.SceneAssistance;
using ValneRen;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cars.Achievements
{
    public class PitStopPanicComboAchievementBehaviour : AbstractAchievementReporter
    {
        [SerializeField]
        private RepairIconMatchBehaviour _repairIconMatchBehaviour;
        [SerializeField]
        private List<PitStopComboAchievementParameters> _comboParameters = new List<PitStopComboAchievementParameters>();

        public override event EventHandler<StringEventArgs> AchievementEarned;

        private void Start()
        {
            //do initial purge to determine if we even need to register for this event
            PurgeComboParameters();
            // With nothing left to earn, the component is disabled and never subscribes.
            if (_comboParameters.Count == 0)
            {
                enabled = false;
                return;
            }

            _repairIconMatchBehaviour.ComboApplied += _repairIconMatchBehaviour_ComboApplied;
        }

        private void PurgeComboParameters()
        {
            for (int i = _comboParameters.Count - 1; i >= 0; i--)
            {
                if (PlayerPrefsAdapter.GetFloat(_comboParameters[i].AchievementKey) >= 1f)
                {
                    _comboParameters.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// A thin wrapper over PlayerPrefsAdapter.SetFloat. In this class it is only ever called
        /// with 1.
        /// </summary>
        private void UpdateAchivementData(string key, float value)
        {
            PlayerPrefsAdapter.SetFloat(key, value);
        }

        void _repairIconMatchBehaviour_ComboApplied(object sender, ComboAppliedEventArgs e)
        {
            for (int i = 0; i < _comboParameters.Count; i++)
            {
                // The size test is exact equality, so a combo of 5 does not satisfy a size-4
                // entry. Several entries can match the same event.
                if (_comboParameters[i].RepairType == e.RepairType && e.ComboCount == _comboParameters[i].ComboSize)
                {
                    AchievementEarned.Raise(this, new StringEventArgs(_comboParameters[i].AchievementKey));
                    UpdateAchivementData(_comboParameters[i].AchievementKey, 1f);
                }
            }
        }

        private void OnDestroy()
        {
            //cleanup by unbinding from the event
            if (_repairIconMatchBehaviour != null)
            {
                _repairIconMatchBehaviour.ComboApplied -= _repairIconMatchBehaviour_ComboApplied;
            }
        }
    }

    /// <summary>
    /// A read-only view of values set in the inspector. The fields are private and exposed only
    /// through getters.
    /// </summary>
    [Serializable]
    public class PitStopComboAchievementParameters
    {
        [SerializeField]
        [SytavanPref]
        private string _achievementKey;

        [SerializeField]
        private RepairType _repairType;

        [SerializeField]
        private int _comboSize;

        public string AchievementKey { get { return _achievementKey; } }
        public RepairType RepairType { get { return _repairType; } }
        public int ComboSize { get { return _comboSize; } }
    }
}
