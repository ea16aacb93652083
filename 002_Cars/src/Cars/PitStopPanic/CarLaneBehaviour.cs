/*
 * Runs one pit-stop lane. InitializeCarLane sets a repair target, starts the lane timer, lights
 * icons through the populator and marks the lane occupied. Each icon's CarRepairRemoved event
 * moves a success counter toward the target; reaching it takes the success path, and the timer's
 * expiry takes the fail path. Both paths clear the animator's "on" bool through AnimateCarOut and
 * attach a one-shot handler to the animation-ended monitor, and only that handler sets Vacant back
 * to true. Many events let the sound and manager behaviours follow each stage.
 */
using UnityEngine;
using UnityEngine.UI;
using ModulePresentationV2;
using DG.Tweening;
using System;
using System.Collections.Generic;
using Object = UnityEngine.Object;

namespace Cars.PitStopPanic
{
    public class CarLaneBehaviour : MonoBehaviour
    {
        public event EventHandler<EventArgs> LaneSelected;
        public event EventHandler<EventArgs> RepairsFailed;
        public event EventHandler<RepairsSucceededEventArgs> RepairsSucceeded;
        public event EventHandler<EventArgs> AnimateCarOutCompleted_Success;
        public event EventHandler<EventArgs> AnimateCarOutCompleted_Fail;
        public event EventHandler<EventArgs> LaneInitialized;
        public event EventHandler<EventArgs> CarRepairRemoved;
        public event EventHandler<EventArgs> LaneRepairsComplete;
        public event EventHandler<EventArgs> RepairedCarAnimationSent;
        public event EventHandler<EventArgs> FailedCarAnimationSent;
        public event EventHandler<EventArgs> InncorrectRepairAttemped;
        public event EventHandler<RepairMadeEventArgs> RepairMade;

        [SerializeField] private List<CarRepairIconBehaviour> _repairIcons;      //state of each repair icon for this lane
        [SerializeField] private CanvasGroup _repairCanvasGroup;                    //repair icon canvas group
        [SerializeField] private Animator _animator;                                //animator for this lane's car
        [SerializeField] private AbstractMonitorBehaviour _buttonMonitor;           //monitor for the lane selection button
        [SerializeField] private CarTimerBehaviour _carTimer;                       //timer for the current lane
        [SerializeField] private CarLaneRepairIconPopulatorBehaviour _iconPopulator;//populates the lane with specific repair needs for the gamestrategy

        [SerializeField] private AnimationStateMachineAbstractMonitorBehaviour _animationEndedMonitor;     //monitor that triggers an event when the car animation has completed

        /// <summary>
        /// Repair target for the current car, compared against _currentRepairSuccessCount on each
        /// icon removal and zeroed by ResetLane.
        /// </summary>
        private int _numberOfRepairs;
        private int _currentRepairSuccessCount;
        /// <summary>
        /// Kept so InitializeCarLane can reapply touch, because EnableTouch sets the "crate" bool
        /// only while the lane is occupied.
        /// </summary>
        private bool _touchEnabled;

        /// <summary>
        /// Vacant starts true so the manager can pick this lane before any car has arrived.
        /// </summary>
        private void Awake()
        {
            Vacant = true;
            _buttonMonitor.Reported += ButtonMonitor_Reported;

            foreach (CarRepairIconBehaviour icon in _repairIcons)
            {
                icon.CarRepairRemoved += Icon_CarRepairRemoved;
            }

            _carTimer.LaneTimerExpired += CarTimer_LaneTimerExpired;
        }

        /// <summary>
        /// Stays false from InitializeCarLane until an exit animation reports done or ResetLane
        /// runs; the manager picks only lanes where this is true.
        /// </summary>
        public bool Vacant { get; set; }

        public void EnableTouch()
        {
            _touchEnabled = true;

            if (!Vacant)
            {
                _animator.SetBool("crate", true);
            }
        }

        public void DisableTouch()
        {
            _touchEnabled = false;
            _animator.SetBool("crate", false);
        }

        public List<CarRepairIconBehaviour> RepairIcons
        {
            get { return _repairIcons; }
        }

        public List<CarRepairIconBehaviour> GetAllActiveIcons()
        {
            var icons = new List<CarRepairIconBehaviour>();
            foreach (CarRepairIconBehaviour icon in RepairIcons)
            {
                if (icon.IsActive)
                {
                    icons.Add(icon);
                }
            }

            return icons;
        }

        public List<CarRepairIconBehaviour> GetInactiveIconsOfType(RepairType repairType)
        {
            var icons = new List<CarRepairIconBehaviour>();
            foreach (CarRepairIconBehaviour icon in RepairIcons)
            {
                if (icon.RepairType == repairType && !icon.IsActive)
                {
                    icons.Add(icon);
                }
            }

            return icons;
        }

        public void Pause(bool pause)
        {
            _carTimer.Pause(pause);
        }

        /// <summary>
        /// The target falls back in order: strategy.NumberOfRepairs, then the count of
        /// UniquePartTypes, then a random 5, 6 or 7 (integer Random.Range excludes its upper
        /// bound). Only the last fallback also changes the count passed to the populator. Example:
        /// NumberOfRepairs 0 with three unique types gives a target of 3, while the populator gets
        /// 0 and lights one icon per type.
        /// </summary>
        public void InitializeCarLane(RepairIconDataProviderBehaviour iconProvider, PitStopPanicGameStrategy strategy)
        {
            int numberOfRepairs = strategy.NumberOfRepairs;

            _numberOfRepairs = numberOfRepairs;

            if (_numberOfRepairs == 0)
            {
                _numberOfRepairs = strategy.UniquePartTypes.Count;
            }

            if (_numberOfRepairs == 0)
            {
                _numberOfRepairs = UnityEngine.Random.Range(5, 8);
                numberOfRepairs = _numberOfRepairs;
            }

            _currentRepairSuccessCount = 0;

            _animator.SetBool("on", true);
            _carTimer.InitializeTimer(strategy.RepairTime, strategy.TimerDepletionRate);

            _repairCanvasGroup.interactable = true;

            _iconPopulator.Initialize(iconProvider, numberOfRepairs, strategy.UniquePartTypes);
            Vacant = false;

            // Repeated now that Vacant is false, so a lane that had touch enabled while empty gets
            // its "crate" bool set.
            if (_touchEnabled)
            {
                EnableTouch();
            }

            // The manager handles this by giving the icon provider this lane's active icons, so
            // the populator must run first.
            LaneInitialized.Raise(this, EventArgs.Empty);
        }

        private void ButtonMonitor_Reported(object sender, EventArgs e)
        {
            if (!Vacant)
            {
                LaneSelected.Raise(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Each removed icon counts as one success; the sender is looked up in _repairIcons so that
        /// its repair type can be cleared.
        /// </summary>
        private void Icon_CarRepairRemoved(object sender, EventArgs e)
        {
            CarRepairRemoved.Raise();

            int index = _repairIcons.IndexOf((CarRepairIconBehaviour)sender);
            _repairIcons[index].ClearRepairType();

            _currentRepairSuccessCount++;

            // Equality means the success path runs once, at the exact count: with a target of 5,
            // the fifth removal triggers it.
            if (_currentRepairSuccessCount == _numberOfRepairs)
            {
                // Removing before adding keeps at most one copy of the handler on the monitor.
                _animationEndedMonitor.Reported -= AnimationEndedMonitor_Reported_WithSuccess;
                _animationEndedMonitor.Reported += AnimationEndedMonitor_Reported_WithSuccess;

                // The timer is read before AnimateCarOut deactivates it, so listeners get the time
                // left at the moment of success.
                RepairsSucceeded.Raise(this, new RepairsSucceededEventArgs { TimerRemaining = _carTimer.TimerValue });

                _animator.SetBool("complete", true);
                if (RepairedCarAnimationSent != null) { RepairedCarAnimationSent(this, EventArgs.Empty); }

                DisableTouch();
                LaneRepairsComplete.Raise(this, EventArgs.Empty);

                AnimateCarOut();
            }
        }

        /// <summary>
        /// The fail path matches the success path, except that "complete" is false and
        /// LaneRepairsComplete is not raised.
        /// </summary>
        private void CarTimer_LaneTimerExpired(object sender, EventArgs e)
        {
            _animationEndedMonitor.Reported -= AnimationEndedMonitor_Reported_WithFail;
            _animationEndedMonitor.Reported += AnimationEndedMonitor_Reported_WithFail;

            RepairsFailed.Raise();

            _animator.SetBool("complete", false);
            if (FailedCarAnimationSent != null) { FailedCarAnimationSent(this, EventArgs.Empty); }

            AnimateCarOut();
        }

        /// <summary>
        /// Shared exit step: it stops input and the timer and clears "on". The lane becomes vacant
        /// only when the monitor reports later.
        /// </summary>
        private void AnimateCarOut()
        {
            DisableTouch();

            _carTimer.DeactivateTimer();

            _animator.SetBool("on", false);
        }

        /// <summary>
        /// Marks the lane vacant at once rather than waiting for an animation handler, and plays
        /// the exit only while "on" is still true.
        /// </summary>
        public void ResetLane()
        {
            _currentRepairSuccessCount = 0;
            _numberOfRepairs = 0;
            Vacant = true;

            if (_animator.GetBool("on"))
            {
                AnimateCarOut();
            }
        }

        /// <summary>
        /// Clears any "incorrect" left by AnimateFail; RepairMade lets the sound behaviour play the
        /// sound for this type.
        /// </summary>
        public void AnimateSuccess(RepairType type)
        {
            _animator.SetBool("incorrect", false);
            RepairMade.Raise(this, new RepairMadeEventArgs { RepairType = type });
        }

        public void AnimateFail()
        {
            _animator.SetBool("incorrect", true);
            if (InncorrectRepairAttemped != null) { InncorrectRepairAttemped(this, EventArgs.Empty); }
        }

        /// <summary>
        /// One-shot: the handler detaches itself, so later animation reports for another car do not
        /// reach the fail path.
        /// </summary>
        private void AnimationEndedMonitor_Reported_WithFail(object sender, EventArgs e)
        {
            _animator.SetBool("complete", false);
            AnimateCarOutCompleted_Fail.Raise();

            _animationEndedMonitor.Reported -= AnimationEndedMonitor_Reported_WithFail;
            Vacant = true;
        }

        private void AnimationEndedMonitor_Reported_WithSuccess(object sender, EventArgs e)
        {
            _animator.SetBool("complete", false);
            AnimateCarOutCompleted_Success.Raise(this, EventArgs.Empty);

            _animationEndedMonitor.Reported -= AnimationEndedMonitor_Reported_WithSuccess;
            Vacant = true;
        }

        /// <summary>
        /// Referenced components may already be destroyed at teardown, hence the null checks; both
        /// animation handlers are removed in case a car was mid-exit.
        /// </summary>
        private void OnDestroy()
        {
            if (_buttonMonitor != null)
            {
                _buttonMonitor.Reported -= ButtonMonitor_Reported;
            }

            foreach (CarRepairIconBehaviour icon in _repairIcons)
            {
                icon.CarRepairRemoved -= Icon_CarRepairRemoved;
            }

            if (_carTimer != null)
            {
                _carTimer.LaneTimerExpired -= CarTimer_LaneTimerExpired;
            }

            if (_animationEndedMonitor != null)
            {
                _animationEndedMonitor.Reported -= AnimationEndedMonitor_Reported_WithFail;
                _animationEndedMonitor.Reported -= AnimationEndedMonitor_Reported_WithSuccess;
            }
        }
    }
}
