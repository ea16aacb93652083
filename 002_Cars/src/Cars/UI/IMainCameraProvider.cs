/*
 * Exposes a read-only Unity Camera for code that needs the main camera.
 */
using UnityEngine;

namespace Cars.UI
{
    public interface IMainCameraProvider
    {
        Camera MainCamera { get; }
    }   
}
