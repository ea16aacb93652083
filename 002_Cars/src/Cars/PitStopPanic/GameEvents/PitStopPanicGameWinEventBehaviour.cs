/*
 * When the game manager reports the game finished, raises EventTriggered if the score system has
 * wrench award levels and at least one wrench was earned. It subscribes in Start and unsubscribes
 * in OnDestroy, checking the manager for null because it may be destroyed first.
 */
using System;
using UnityEngine;

namespace Cars.PitStopPanic.GameEvents
{
    public class PitStopPanicGameWinEventBehaviour : Cars.GameEvent.AbstractGameEventBehaviour
    {
        [SerializeField] private PitStopPanicGameManagerBehaviour _gameManager;
        [SerializeField] private PitStopPanicScoreSystemBehaviour _scoreSystem;

        public override event EventHandler<EventArgs> EventTriggered;

        private void Start()
        {
            _gameManager.GameFinished += _gameManager_GameFinished;
        }

        private void _gameManager_GameFinished(object sender, EventArgs e)
        {
            if (_scoreSystem.WrenchAwardLevels != null && _scoreSystem.WrenchesEarned > 0)
            {
                EventTriggered.Raise(this, EventArgs.Empty);
            }
        }

        private void OnDestroy()
        {
            if(_gameManager != null)
            {
                _gameManager.GameFinished -= _gameManager_GameFinished;
            }
        }
    }
}
