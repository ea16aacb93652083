/*
 * Base for components that announce a game event through EventTriggered.
 */
using System;

namespace Cars.GameEvent
{
	public abstract class AbstractGameEventBehaviour : UnityEngine.MonoBehaviour
	{
		public abstract event EventHandler<EventArgs> EventTriggered;
	}
}
