/*
 * A concrete scene module that uses only the behaviour it inherits.
 */
using UnityEngine;

namespace Cars.ModulePresentations.SceneModules
{
    public class SceneModuleBehaviour : AbstractSceneModuleBehaviour
    {
    }
}
