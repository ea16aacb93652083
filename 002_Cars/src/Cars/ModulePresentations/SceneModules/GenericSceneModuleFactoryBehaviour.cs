namespace Cars.ModulePresentations.SceneModules
{
    /// <summary>
    /// A scene module factory that knows the kind of module its scene holds.
    /// </summary>
    public abstract class AbstractSceneModuleFactoryBehaviour<T> : AbstractSceneModuleFactoryBehaviour where T : AbstractSceneModuleBehaviour
    {
        protected override void OnShow(AbstractSceneModuleBehaviour sceneModule)
        {
            OnShow((T)sceneModule);
        }

        protected abstract void OnShow(T sceneModule);
    }
}
