/*
 * Base class for UI states that subclasses switch on and off.
 */
using UnityEngine;

namespace Cars.UI.States
{
    public abstract class AbstractUIStateBehaviour : MonoBehaviour
    {
        public abstract void TurnOn();

        public abstract void TurnOff();
    }
}
