/*
 * Defines the game-flow contract used by the report and on-reported components in this namespace.
 * It has lifecycle events to listen to and StartGame, Pause, Restart and QuitGame to drive the
 * game. IsPaused only reads the protected _isPaused field, so derived classes must update that
 * flag themselves.
 */
using System;

namespace Cars.Game
{
	public abstract class AbstractGameBehaviour : UnityEngine.MonoBehaviour
	{
		/* Events
		**********************************************/
		public abstract event EventHandler<EventArgs> GameStarted;
		public abstract event EventHandler<EventArgs> Paused;
		public abstract event EventHandler<EventArgs> UnPaused;
		public abstract event EventHandler<EventArgs> Restarted;
		public abstract event EventHandler<EventArgs> GameQuit;
		public abstract event EventHandler<EventArgs> GameFinished;
		 

		/* Protected Variables
		**********************************************/
		protected bool _isPaused = false;


		/* Properties
		***********************************************/
		public bool IsPaused { get { return _isPaused; } }


		/* Abstract Methods
		***********************************************/
		public abstract void Pause(bool pause);
		public abstract void StartGame();
		public abstract void Restart();
		public abstract void QuitGame();
	}
}
