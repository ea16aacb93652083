/*
 * Drives the mini-game's menu through an Animator. The difficulty buttons pick a starting strategy
 * and hand it to the game manager's countdown. The pause and unpause reporters show and hide the
 * pause screen, and the game manager's GameFinished event shows the game-over screen. The new-game
 * buttons end the current game and return to the start menu. They set _gameResetting so the
 * GameFinished raised by that forced end does not also show the game-over screen.
 */
using ModulePresentationV2;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Cars.PitStopPanic
{
    public class PitStopPanicMenu : MonoBehaviour
    {

        [SerializeField]
        private PitStopPanicGameManagerBehaviour _gameManager;

        [SerializeField]
        private Animator _animator;

        [SerializeField]
        private string _animatorOnBool;

        [SerializeField]
        private Button _easyButton;

        [SerializeField]
        private Button _mediumButton;

        [SerializeField]
        private Button _hardButton;

        [SerializeField]
        private Button _newGameButton;

        [SerializeField]
        private AbstractMonitorBehaviour _pausedReporter;

        [SerializeField]
        private AbstractMonitorBehaviour _unPausedReporter;

        [SerializeField]
        private Button _gameOverNewGameButton;

        /// <summary>
        /// True from a new-game click until the next difficulty choice. While it is set,
        /// GameFinished shows no game-over screen.
        /// </summary>
        private bool _gameResetting;


        private void Start()
        {
            _easyButton.onClick.AddListener(_easyButton_OnClick);
            _mediumButton.onClick.AddListener(_mediumButton_OnClick);
            _hardButton.onClick.AddListener(_hardButton_OnClick);
            _unPausedReporter.Reported += _unPausedReporter_Reported;
            _newGameButton.onClick.AddListener(_newGameButton_OnClick);
            _pausedReporter.Reported += _pausedReporter_Reported;
            _gameManager.GameFinished += _gameManager_GameFinished;
            _gameOverNewGameButton.onClick.AddListener(_newGameButton_OnClick);
        }

        private void _easyButton_OnClick()
        {
            StartGame(0);
        }

        private void _mediumButton_OnClick()
        {
            // Medium and hard start further into the strategy list, at indices 9 and 19, so hard
            // needs at least 20 entries. Later levels follow in order from the starting index.
            StartGame(9);
        }

        private void _hardButton_OnClick()
        {
            StartGame(19);
        }

        /// <summary>
        /// The game itself starts only when the countdown reporter fires. This method just
        /// registers the start index and hides the menu.
        /// </summary>
        private void StartGame(int strategyIndex)
        {
            _gameResetting = false;
            _gameManager.CountdownStarted(strategyIndex);
            TurnOff();
        }

        /// <summary>
        /// Only hides the menu. It does not call Pause(false) on the game manager.
        /// </summary>
        private void _unPausedReporter_Reported(object sender, EventArgs e)
        {
            TurnOff();
        }

        private void _newGameButton_OnClick()
        {
            _gameResetting = true;
            _gameManager.EndGame();
            DisplayStartupMenu();
        }

        private void _pausedReporter_Reported(object sender, EventArgs e)
        {
            DisplayPauseMenu();
        }

        private void _gameManager_GameFinished(object sender, EventArgs e)
        {
            if (!_gameResetting)
            {
                DisplayGameCompleteMenu();
            }
        }

        /// <summary>
        /// The Animator controller must define an "on" bool and the "menu", "gameover" and "pause"
        /// triggers used below.
        /// </summary>
        private void TurnOn()
        {
            _animator.SetBool("on", true);
        }
        private void TurnOff()
        {
            _animator.SetBool("on", false);
        }

        private void DisplayStartupMenu()
        {
            _animator.SetTrigger("menu");
        }

        private void DisplayGameCompleteMenu()
        {
            _animator.SetTrigger("gameover");
            TurnOn();
        }

        /// <summary>
        /// Pauses the game before showing the screen, so lanes and timed spawning stop while the
        /// menu is up.
        /// </summary>
        private void DisplayPauseMenu()
        {
            _gameManager.Pause(true);
            _animator.SetTrigger("pause");
            TurnOn();
        }

        /// <summary>
        /// Each removal is guarded in case Unity has already destroyed the referenced object.
        /// </summary>
        private void OnDestroy()
        {
            if (_easyButton != null)
            {
                _easyButton.onClick.RemoveListener(_easyButton_OnClick);
            }

            if (_mediumButton != null )
            {
                _mediumButton.onClick.RemoveListener(_mediumButton_OnClick);
            }

            if (_hardButton != null )
            {
                _hardButton.onClick.RemoveListener(_hardButton_OnClick);
            }

            if (_unPausedReporter != null)
            {
                _unPausedReporter.Reported -= _unPausedReporter_Reported;
            }

            if (_newGameButton != null)
            {
                _newGameButton.onClick.RemoveListener(_newGameButton_OnClick);
            }

           
            if (_pausedReporter != null)
            {
                _pausedReporter.Reported -= _pausedReporter_Reported;
            }

            if (_gameManager != null)
            {
                _gameManager.GameFinished -= _gameManager_GameFinished;
            }

            if (_gameOverNewGameButton != null)
            {
                _gameOverNewGameButton.onClick.RemoveListener(_newGameButton_OnClick);
            }
        }

    }

}
