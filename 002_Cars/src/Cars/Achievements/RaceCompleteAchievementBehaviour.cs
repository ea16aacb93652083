using Cars.Racing.Racer;
using Cars.UI.DriveScene;
using Cars.Utils;
using ValneRen;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cars.Achievements
{
    /// <summary>
    /// Checks only once, in Start: each requirement gains one count per scene load, and a
    /// requirement with MustWin also needs first place on its named track.
    /// </summary>
    public class RaceCompleteAchievementBehaviour : AbstractAchievementReporter
    {
        [SerializeField]
        private DriveSceneDataContainerBehaviour _driveSceneData;
        [SerializeField]
        private List<RaceAchievementRequirement> _requirements;

        public override event EventHandler<StringEventArgs> AchievementEarned;
            
        private void Start()
        {
            //refresh requirements and get rid of any achievements that we have already earned
            PurgeRequirements();
            //if race is already over, then increment those requirements based on results
            UpdateRequirements();
        }

        private void UpdateRequirements()
        {
            for(int i = _requirements.Count - 1; i >= 0; i--)
            {
                if (!ShouldUpdate(_requirements[i]))
                {
                    continue;
                }

                _requirements[i].CurrentValue++;

                float value = (float)_requirements[i].CurrentValue / (float)_requirements[i].TargetValue;
                value = Mathf.Clamp(value, 0f, 1f);
                PlayerPrefsAdapter.SetFloat(_requirements[i].AchievementKey, value);

                // Reaching 1 removes the entry in the same backward loop, keeping the indices
                // valid.
                if(value >= 1f)
                {
                    _requirements.RemoveAt(i);
                }
            }
        }

        private bool ShouldUpdate(RaceAchievementRequirement requirement)
        {
           //if we arent required to win, then great, we're done, and thi needs to update. OTherwise continue to determine if we place first
           if(!requirement.MustWin)
           {
               return true;
           }

           //if we must win, then first verify that the race is against the trackname that we want
           if(requirement.RaceNameKey != _driveSceneData.RaceManager.TrackData.TrackName)
           {
               return false;
           }

           //Then verify that we are actually first in the race.
           int racersInFirstPlace = _driveSceneData.RaceManager.Racers.Count;
           PlayerRacer player = _driveSceneData.RaceManager.Player;

           for(int i = 0; i < _driveSceneData.RaceManager.Racers.Count; i++)
           {
               AbstractRacer racer = _driveSceneData.RaceManager.Racers[i];

               //if we're a player skip cuz we dont compare against self
               if(racer is PlayerRacer)
               {
                   continue;
               }

               if(player.TrackPosition >= racer.TrackPosition)
               {
                   racersInFirstPlace--;
               }
           }
           
           return racersInFirstPlace == 1;
        }

        private void PurgeRequirements()
        {
            for (int i = _requirements.Count - 1; i >= 0; i--)
            {
                float value = PlayerPrefsAdapter.GetFloat(_requirements[i].AchievementKey);
                if (value >= 1f)
                {
                    _requirements.RemoveAt(i);
                }
                else
                {
                    // Truncates rather than rounds, so float error in a stored fraction can
                    // restore one fewer win. Example: 0.7 × 10 can give 6.
                    _requirements[i].CurrentValue = (int)(value * _requirements[i].TargetValue);
                }
            }
        }
    }

    [Serializable]
    public class RaceAchievementRequirement
    {
        [SytavanPref]
        public string AchievementKey;
        public string RaceNameKey;
        public int TargetValue;
        [HideInInspector]
        public int CurrentValue;
        public bool MustWin;
    }
}
