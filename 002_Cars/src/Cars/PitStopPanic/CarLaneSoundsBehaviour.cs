/*
 * Plays Wwise sounds for every lane's lifecycle. It subscribes in Start, after each lane's Awake
 * has run, and maps lane events to AkSoundEngine.PostEvent calls that use the event ID and
 * GameObject of a serialized AkAmbient. A car's arrival, its departure after success or failure,
 * each correct repair by type, an incorrect attempt and a fast finish each have their own sound.
 * One set of handlers serves all lanes, and none of them reads the sender, so a sound does not
 * depend on which lane raised it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Cars.PitStopPanic
{
    public class CarLaneSoundsBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Lanes whose events drive the sounds below.
        /// </summary>
        [SerializeField] private List<CarLaneBehaviour> _carLanes;
        [SerializeField] private AkAmbient _carStop;
        [SerializeField] private AkAmbient _carGo;
        [SerializeField] private AkAmbient _carGoBroken;
        [SerializeField] private AkAmbient _batteryRepair;
        [SerializeField] private AkAmbient _gasRepair;
        [SerializeField] private AkAmbient _gearRepair;
        [SerializeField] private AkAmbient _oilRepair;
        [SerializeField] private AkAmbient _bounusTime;
        [SerializeField] private AkAmbient _incorrectRepair;
        [SerializeField] private AkAmbient _tireRepair;


        private void Start()
        {
            foreach (CarLaneBehaviour lane in _carLanes)
            {
                lane.LaneInitialized += CarLane_LaneInitialized;
                lane.RepairedCarAnimationSent += CarLane_CompleteAnimationSent;
                lane.FailedCarAnimationSent += CarLane_FailedCarAnimationSent;
                lane.RepairMade += CarLane_RepairMade;
                lane.RepairsSucceeded += CarLane_RepairsSucceeded;
                lane.InncorrectRepairAttemped += CarLane_InncorrectRepairAttemped;
            }
        }
        /// <summary>
        /// Raised at the end of InitializeCarLane, so the stop sound plays as a car takes a lane.
        /// </summary>
        private void CarLane_LaneInitialized(object sender, System.EventArgs e)
        {
            AkSoundEngine.PostEvent((uint)_carStop.eventID, _carStop.gameObject);
        }

        /// <summary>
        /// Raised in the lane's success path right after "complete" is set true.
        /// </summary>
        private void CarLane_CompleteAnimationSent(object sender, System.EventArgs e)
        {
            AkSoundEngine.PostEvent((uint)_carGo.eventID, _carGo.gameObject);
        }

        private void CarLane_FailedCarAnimationSent(object sender, System.EventArgs e)
        {
            // Raised from the lane's timer-expiry path.
            AkSoundEngine.PostEvent((uint)_carGoBroken.eventID, _carGoBroken.gameObject);
        }

        private void CarLane_RepairMade(object sender, RepairMadeEventArgs e)
        {
            PlayRepairSound(e.RepairType);
        }

        private void CarLane_InncorrectRepairAttemped(object sender, System.EventArgs e)
        {
            AkSoundEngine.PostEvent((uint)_incorrectRepair.eventID, _incorrectRepair.gameObject);
        }

        /// <summary>
        /// The bonus sound plays only when the timer value at success is above 0.749: 0.75 plays it
        /// and 0.74 does not.
        /// </summary>
        private void CarLane_RepairsSucceeded(object sender, RepairsSucceededEventArgs e)
        {
            if (e.TimerRemaining > .749) {AkSoundEngine.PostEvent((uint)_bounusTime.eventID, _bounusTime.gameObject);}
        }

        /// <summary>
        /// Picks the AkAmbient that matches the repair type. None only logs a message, and a type
        /// with no case posts nothing.
        /// </summary>
        private void PlayRepairSound(RepairType type)
        {
            switch (type)
            {
                case RepairType.Battery:
                    AkSoundEngine.PostEvent((uint)_batteryRepair.eventID, _batteryRepair.gameObject);
                    break;
                case RepairType.Gas:
                    AkSoundEngine.PostEvent((uint)_gasRepair.eventID, _gasRepair.gameObject);
                    break;
                case RepairType.Gear:
                    AkSoundEngine.PostEvent((uint)_gearRepair.eventID, _gearRepair.gameObject);
                    break;
                case RepairType.Oil:
                    AkSoundEngine.PostEvent((uint)_oilRepair.eventID, _oilRepair.gameObject);
                    break;
                case RepairType.Tire:
                    AkSoundEngine.PostEvent((uint)_tireRepair.eventID, _tireRepair.gameObject);
                    break;
                case RepairType.None:
                    Debug.Log("CarLaneSoundsBehaviour: NO SOUND FOR THIS, not sure if this is seen ever. Will test: ");
                    break;
            }
        }

        /// <summary>
        /// Lanes may be destroyed first, so null entries are skipped before unsubscribing.
        /// </summary>
        private void OnDestroy()
        {
            foreach (CarLaneBehaviour lane in _carLanes)
            {
                if (lane != null)
                {
                    lane.LaneInitialized -= CarLane_LaneInitialized;
                    lane.RepairedCarAnimationSent -= CarLane_CompleteAnimationSent;
                    lane.FailedCarAnimationSent -= CarLane_FailedCarAnimationSent;
                    lane.RepairMade -= CarLane_RepairMade;
                    lane.RepairsSucceeded -= CarLane_RepairsSucceeded;
                    lane.InncorrectRepairAttemped -= CarLane_InncorrectRepairAttemped;
                }
            }
        }
    }
}
