/*
 * Serializable bundle of settings for one level. It holds the car count, how many cars may be in
 * lanes at once, the spawn delays, repair timing, icon spawning and the repair types used. Values
 * come from the inspector or the constructor and are exposed read-only. The game manager reads the
 * car counts and delays itself and passes the whole object to the lane manager and the repair icon
 * spawner.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cars.PitStopPanic
{
    [System.Serializable]
    public class PitStopPanicGameStrategy
    {
        [SerializeField]
        private int _totalNumberOfCarsToSpawn = 0;

        [SerializeField]
        private int _maxCarsAtOnce = 0;

        [SerializeField]
        private float _firstCarStartDelay = 0.0f;

        [SerializeField]
        private float _delayBetweenCarSpawn = 0.0f;

        [SerializeField]
        private float _repairTimeDepletionRate = 0.0f;

        [SerializeField]
        private float _repairTime = 0.0f;

        [SerializeField]
        private float _timeBetweenRepairIconSpawning = 0.0f;

        [SerializeField]
        private int _numberOfRepairs = 0;

        [SerializeField]
        private List<RepairType> _uniquePartTypes;

        /// <summary>
        /// Parameter order differs from field order: repairTime comes before timerDepletionRate,
        /// and timeBetweenCarSpawn fills _delayBetweenCarSpawn.
        /// </summary>
        public PitStopPanicGameStrategy(int totalNunberOfCarsToSpawn, int maxCarsAtOnce, float firstCarStartDelay, float timeBetweenCarSpawn, float repairTime,
            float timerDepletionRate, float timeBetweenRepairIconSpawning, int numberOfRepairs, List<RepairType> uniqueRepairTypes)
        {
            _totalNumberOfCarsToSpawn = totalNunberOfCarsToSpawn;
            _maxCarsAtOnce = maxCarsAtOnce;
            _firstCarStartDelay = firstCarStartDelay;
            _delayBetweenCarSpawn = timeBetweenCarSpawn;
            _repairTimeDepletionRate = timerDepletionRate;
            _repairTime = repairTime;
            _timeBetweenRepairIconSpawning = timeBetweenRepairIconSpawning;
            _numberOfRepairs = numberOfRepairs;
            // The list reference is stored as given, so later changes to the caller's list show
            // through UniquePartTypes.
            _uniquePartTypes = uniqueRepairTypes;
        }

        public int TotalNumberOfCarsToSpawn
        {
            get
            {
                return _totalNumberOfCarsToSpawn;
            }
        }

        public int MaxCarsAtOnce
        {
            get
            {
                return _maxCarsAtOnce;
            }
        }

        public float DelayBetweenCarSpawn
        {
            get
            {
                return _delayBetweenCarSpawn;
            }
        }

        /// <summary>
        /// Backed by _repairTimeDepletionRate despite the different name.
        /// </summary>
        public float TimerDepletionRate
        {
            get
            {
                return _repairTimeDepletionRate;
            }
        }

        public float TimeBetweenRepairIconSpawning
        {
            get
            {
                return _timeBetweenRepairIconSpawning;
            }
        }

        public List<RepairType> UniquePartTypes
        {
            get
            {
                return _uniquePartTypes;
            }
        }

        public int NumberOfRepairs
        {
            get
            {
                return _numberOfRepairs;
            }
        }

        public float RepairTime
        {
            get
            {
                return _repairTime;
            }
        }

        /// <summary>
        /// The manager compares its current spawn delay with this value to tell whether the first
        /// car has spawned yet.
        /// </summary>
        public float FirstCarStartDelay
        {
            get
            {
                return _firstCarStartDelay;
            }
        }
    }
}
