/*
 * Re-raises the game manager's GameStarted as EventTriggered, with this component as the sender.
 * It subscribes in Awake, which runs before any Start in the same scene load, and unsubscribes in
 * OnDestroy if the manager still exists.
 */
using UnityEngine;

namespace Cars.PitStopPanic.GameEvents
{
    public class PitStopPanicGameStartEventBehaviour : Cars.GameEvent.AbstractGameEventBehaviour
    {
        [SerializeField] private PitStopPanicGameManagerBehaviour _gameManager;

        public override event System.EventHandler<System.EventArgs> EventTriggered;

        private void Awake()
        {
            _gameManager.GameStarted += _gameManager_GameStarted;
        }

        private void _gameManager_GameStarted(object sender, System.EventArgs e)
        {
            EventTriggered.Raise(this, System.EventArgs.Empty);
        }

        private void OnDestroy()
        {
            if (_gameManager != null)
            {
                _gameManager.GameStarted -= _gameManager_GameStarted;
            }
        }
    }
}
