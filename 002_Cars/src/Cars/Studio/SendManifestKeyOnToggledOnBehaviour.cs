/*
 * Raises ManifestKeyUpdated, carrying this component's manifest key, whenever its toggle changes
 * value, whether on or off. Listeners can call IsOn to tell which.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;
using UnityEngine.UI;

namespace Cars.Studio
{
    public class ManifestKeyUpdatedEventArgs : System.EventArgs
    {
        public string ManifestKey;
    }

    public class SendManifestKeyOnToggledOnBehaviour : MonoBehaviour
    {
        [SerializeField]
        private string _manifestKey;

        public string ManifestKey { get { return _manifestKey; } }

        [SerializeField]
        private Toggle _toggle;

        public event System.EventHandler<ManifestKeyUpdatedEventArgs> ManifestKeyUpdated;

        public bool IsOn()
        {
            return _toggle.isOn;
        }

        void Start()
        {
            // The new value is ignored. The listener is added in Start and skips raising when
            // nothing has subscribed.
            _toggle.onValueChanged.AddListener((a) =>
                {
                    if(ManifestKeyUpdated != null)
                        ManifestKeyUpdated.Raise(this, new ManifestKeyUpdatedEventArgs { ManifestKey = _manifestKey });
                });
        }
    }
}
