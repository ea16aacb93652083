/*
 * A concrete factory that only loads its scene, with no OnShow setup.
 */
using UnityEngine;

namespace Cars.ModulePresentations.SceneModules
{
    public class SceneModuleFactoryBehaviour : AbstractSceneModuleFactoryBehaviour
    {
    }
}
