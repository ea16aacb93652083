using System;
using Cars.Utils;

namespace Cars.SceneManagement
{
    /// <summary>
    /// Loads overlay scenes and tells when the module a scene holds is ready: the sender is the
    /// module, the string is the scene's name.
    /// </summary>
    public interface ISceneManager
    {
        event EventHandler<StringEventArgs> SceneModuleLoaded;

        void LoadScene(string sceneName);
    }
}
