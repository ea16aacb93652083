/*
 * Counts a repair timer down each frame and shows it on a slider as the fraction remaining,
 * raising LaneTimerExpired once when it runs out. InitializeTimer must be called first, because
 * Update does nothing while the depletion rate is zero. Pause suspends counting, and
 * DeactivateTimer stops it without touching the slider.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Cars.PitStopPanic
{
    public class CarTimerBehaviour : MonoBehaviour
    {
        [SerializeField] private Slider _carTimer;
        private float _timerDepletionRate = 0f;
        private float _currentTimer;
        private float _repairTime;
        private bool _timerActive;
        private bool _paused;

        public event EventHandler<EventArgs> LaneTimerExpired;

        public float TimerValue
        {
            get { return _carTimer.value; }
        }

        /// <summary>
        /// Sets the slider to 1 while the count starts at timer; the slider shows the count as a
        /// fraction of timer.
        /// </summary>
        public void InitializeTimer(float timer, float timeDepletionRate)
        {
            _timerDepletionRate = timeDepletionRate;
            _repairTime = timer;
            _currentTimer = timer;
            _carTimer.value = 1f;
            _timerActive = true;
            _paused = false;
        }

        public void Pause(bool pause)
        {
            _paused = pause;
        }

        private void Update()
        {
            if (_timerActive && !_paused && _timerDepletionRate > 0f)
            {
                _currentTimer -= _timerDepletionRate * Time.deltaTime;
                // Example: with timer 10 and rate 2, after 2.5 seconds the count is 5 and the
                // slider shows 0.5.
                _carTimer.value = _currentTimer / _repairTime;
                // Testing against a small threshold rather than zero lets a count that steps past
                // zero still expire. Clearing _timerActive after raising keeps the event from
                // repeating on later frames.
                if (_currentTimer < .001)
                {
                    LaneTimerExpired.Raise();
                    _timerActive = false;
                }
            }
        }

        public void DeactivateTimer()
        {
            _timerActive = false;
            _paused = false;
        }
    }
}
