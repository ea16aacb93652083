/*
 * Lets scenes reach the main camera through a component; every read goes to the singleton.
 */
using UnityEngine;

namespace Cars.UI
{
    public class MainCameraContainerBehaviour : MonoBehaviour, IMainCameraProvider
    {
        public Camera MainCamera
        {
            get
            {
                return MainCameraSingletonBehaviour.Instance.MainCamera;
            }
        }
    }
}
