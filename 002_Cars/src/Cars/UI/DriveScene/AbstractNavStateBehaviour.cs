/*
 * Base for navigation-state behaviours: each one reports its DriveState, its Animator and its
 * animator bool name, and can be turned on or off. The static active state is shared by every
 * subclass and is only writable from inside them.
 */
using System;
using UnityEngine;

namespace Cars.UI.DriveScene
{
    public abstract class AbstractNavStateBehaviour : MonoBehaviour
    {
        public static AbstractNavStateBehaviour ActiveNavState
        {
            get
            {
                return _activeNavState;
            }
        }

        protected static AbstractNavStateBehaviour _activeNavState;

        public abstract event EventHandler<EventArgs> TurnedOn, TurnedOff;

        public abstract DriveState StateType { get; }

        public abstract Animator Animator { get; }

        public abstract string AnimatorOnBool { get; }

        public abstract void TurnOn();

        public abstract void TurnOff();

    }
}
