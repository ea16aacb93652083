/*
 * Owns the set of lanes. It forwards lane selection, pauses every lane's timer, picks a random
 * vacant lane for a new car and starts it with the shared icon provider. When a lane reports that
 * it is initialized, its active icons go to the provider as priority repairs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cars.PitStopPanic
{
    public class CarLanesManagerBehaviour : MonoBehaviour
    {
        public event EventHandler<EventArgs> LaneSelected;

        [SerializeField] private List<CarLaneBehaviour> _carLanes;
        [SerializeField] private RepairIconDataProviderBehaviour _iconProvider;

        public List<CarLaneBehaviour> CarLanes
        {
            get { return _carLanes; }
        }

        private void Awake()
        {
            foreach (CarLaneBehaviour lane in _carLanes)
            {
                lane.LaneSelected += Lane_LaneSelected;
                lane.LaneInitialized += Lane_LaneInitialized;
            }
        }

        public void Pause(bool pause)
        {
            for (int i = 0; i < _carLanes.Count; i++)
            {
                _carLanes[i].Pause(pause);
            }
        }

        /// <summary>
        /// Passes the lane as sender so listeners know which lane was chosen.
        /// </summary>
        private void Lane_LaneSelected(object sender, EventArgs e)
        {
            LaneSelected.Raise(sender, e);
        }

        private void Lane_LaneInitialized(object sender, EventArgs e)
        {
            CarLaneBehaviour lane = sender as CarLaneBehaviour;
            _iconProvider.AddPriorityRepairsToList(lane.GetAllActiveIcons());
        }

        /// <summary>
        /// A single generator shared by all instances, so every pick draws from one sequence.
        /// </summary>
        private static System.Random rnd = new System.Random();

        /// <summary>
        /// Example: with four lanes where 1 and 3 are vacant, vacantIndexes is [1, 3], rnd.Next(0,
        /// 2) yields 0 or 1, and lane 1 or 3 is returned. Returns null when no lane is vacant, so
        /// callers must check before activating.
        /// </summary>
        public CarLaneBehaviour GetNextAvailableLane()
        {
            List <int> vacantIndexes = new List<int>();
            for (int i = 0; i < _carLanes.Count; i++)
            {
                if (_carLanes[i].Vacant)
                {
                    vacantIndexes.Add(i);
                }
            }

            if (vacantIndexes.Count > 0)
            {
                var randomIindex = rnd.Next(0, vacantIndexes.Count);
                randomIindex = vacantIndexes[randomIindex];
                return _carLanes[randomIindex];
            }

            return null;
        }

        public void ActivateCarLane(CarLaneBehaviour lane, PitStopPanicGameStrategy strategy)
        {
            lane.InitializeCarLane(_iconProvider, strategy);
        }

        public void ResetLanes()
        {
            foreach (CarLaneBehaviour lane in _carLanes)
            {
                lane.ResetLane();
            }
        }

        private void OnDestroy()
        {
            foreach (CarLaneBehaviour lane in _carLanes)
            {
                if (lane != null)
                {
                    lane.LaneSelected -= Lane_LaneSelected;
                    lane.LaneInitialized -= Lane_LaneInitialized;
                }
            }
        }
    }
}
