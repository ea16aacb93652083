/*
 * Asset holding the achievement entries and a lookup from each entry's Key to that entry. OnEnable
 * fills the lookup, and a duplicate or null key throws there. DataByKey throws
 * KeyNotFoundException for an unknown key.
 */
namespace Cars.AchievementRefactor
{
    using System.Collections.Generic;
    using UnityEngine;

    [CreateAssetMenu(fileName="Achievements", menuName="LMQ/Acheivements")]
    public class AchievementsScriptableObject : ScriptableObject
    {
        [SerializeField]
        private AchievementData[] _achievementData;

        /// <summary>
        /// Not serialized by Unity; it is filled in OnEnable.
        /// </summary>
        private Dictionary<string, AchievementData> _achievementLookup = new Dictionary<string, AchievementData>();

        public AchievementData DataByKey(string key)
        {
            return this._achievementLookup[key];
        }

        public AchievementData[] AchievementData
        {
            get
            {
                return this._achievementData;
            }
        }

        private void OnEnable()
        {
            for (int i = 0; i < this._achievementData.Length; i++)
            {
                this._achievementLookup.Add(this._achievementData[i].Key, this._achievementData[i]);
            }
        }
    }
}
