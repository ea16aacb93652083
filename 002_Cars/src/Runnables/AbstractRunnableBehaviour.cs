/*
 * Base for components whose subclasses define a single Run action.
 */
using UnityEngine;

namespace Runnables
{
    public abstract class AbstractRunnableBehaviour : MonoBehaviour, IRunnable
    {
        public abstract void Run();
    }
}
