using UnityEngine;

namespace Drive
{
    /// <summary>
    /// Parent class for behaviours that listen for input From Input components, then forward the commands to a driving controller.
    /// </summary>
    public abstract class AbstractDriveBehaviour : MonoBehaviour
    {
    }
}
