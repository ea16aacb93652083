/*
 * Tracks total driving time toward one or more time targets and stores each target's progress
 * under its key through PlayerPrefsAdapter, as a fraction from 0 to 1. Start reloads saved
 * progress and drops finished targets. If any targets remain, it subscribes to the driving
 * controller. DrivingStarted records a start time, and Stopped adds the elapsed span to every
 * remaining target. Once every target reaches its goal, the handlers are detached and the
 * component disables itself.
 */
using Cars.Driving;
using Cars.Utils;
using ValneRen;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cars.Achievements
{
    public class DriveTimeAchievementBehaviour : AbstractAchievementReporter
    {
        [SerializeField]
        private DrivingControllerContainerBehaviour _drivingController;
        [SerializeField]
        private List<DriveTimeAchievementRequirement> _requirements;

        /// <summary>
        /// Time.time when the current drive began. A value of 0 means no drive is being timed, and
        /// UpdateRequirements then adds nothing.
        /// </summary>
        private float _drivingStartTime;

        public override event EventHandler<StringEventArgs> AchievementEarned;

        private void Start()
        {
            //do one initial purge and see if we even need this behaviour running
            PurgeRequirements();
            // With nothing left to track, the component is disabled before subscribing, so no
            // handlers are attached.
            if (_requirements.Count == 0)
            {
                enabled = false;
                return;
            }

            _drivingController.DrivingStarted += _drivingController_DrivingStarted;
            _drivingController.Stopped += _drivingController_Stopped;
        }

        void _drivingController_DrivingStarted(object sender, EventArgs e)
        {
            _drivingStartTime = Time.time;
        }

        void _drivingController_Stopped(object sender, EventArgs e)
        {
            UpdateRequirements();
            // Reset after the update so that a second Stopped without a new DrivingStarted adds no
            // time.
            _drivingStartTime = 0f;
        }

        private void UpdateRequirements()
        { 
            if(_drivingStartTime <= 0f)
            {
                return;
            }

            // Iterates backwards so RemoveAt does not shift entries that are still to be visited.
            for(int i = _requirements.Count - 1; i >= 0; i--)
            {
                _requirements[i].CurrentDriveTime += Time.time - _drivingStartTime;

                // Example: 90 s driven against a 300 s target stores 0.3. Overshooting past the
                // target is clamped to 1.
                float requirementValue = _requirements[i].CurrentDriveTime / _requirements[i].TargetInSeconds;
                requirementValue = Mathf.Clamp(requirementValue, 0f, 1f);

                PlayerPrefsAdapter.SetFloat(_requirements[i].AchievementKey, requirementValue);
                if(_requirements[i].CurrentDriveTime >= _requirements[i].TargetInSeconds)
                {
                    _requirements.RemoveAt(i);
                }
            }

            //if we have no more requirements left at the end of the loop, then remove self and unregister
            if(_requirements.Count == 0)
            {
                UnRegisterDrivingController();
                enabled = false;
            }
        }

        /// <summary>
        /// Must run before any update, because it seeds CurrentDriveTime from saved progress.
        /// Entries already at 1 or more are removed.
        /// </summary>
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
                    // Rebuilds seconds from the stored fraction. For example, 0.3 with a 300 s
                    // target resumes at 90 s.
                    _requirements[i].CurrentDriveTime = value * _requirements[i].TargetInSeconds;
                }
            }
        }

        private void UnRegisterDrivingController()
        {
            if (_drivingController != null)
            {
                _drivingController.DrivingStarted -= _drivingController_DrivingStarted;
                _drivingController.Stopped -= _drivingController_Stopped;
            }
        }

        private void OnDestroy()
        {
            UnRegisterDrivingController();
        }
    }

    [Serializable]
    public class DriveTimeAchievementRequirement
    {
        [SytavanPref]
        public string AchievementKey;
        public float TargetInSeconds;
        [HideInInspector]
        public float CurrentDriveTime;
    }
}
