/*
 * Shows or hides a serialized UI image by toggling the active state of its GameObject, which also
 * hides its children.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Cars.TutorialSystem
{
    public class DisplayAndHideImageBehaviour : MonoBehaviour 
    {
        [SerializeField]
        private Image _image;

        public void Show()
        {
            _image.gameObject.SetActive(true);
        }

        public void Hide()
        {
            _image.gameObject.SetActive(false);
        }
    }
}
