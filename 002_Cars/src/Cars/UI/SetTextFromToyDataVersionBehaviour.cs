/*
 * Writes one version-related string, chosen by _versionType, into a text field once at Start.
 * Later changes to the provider's values are not shown.
 */
using Cars.ToyData;
using UnityEngine;
using UnityEngine.UI;

namespace Cars.UI
{
    public class SetTextFromToyDataVersionBehaviour : MonoBehaviour
    {
        [SerializeField]
        private ToyDataVersionProviderBehaviourContainer _toyDataVersion;

        [SerializeField]
        private Text _text;

        [SerializeField]
        private VersionType _versionType;

        private void Start()
        {
            switch(_versionType)
            {
                case VersionType.Nordic:
                    // A missing Nordic or ST version shows as empty text instead of failing on
                    // ToString.
                    _text.text = _toyDataVersion.NordicVersion == null ? string.Empty : _toyDataVersion.NordicVersion.ToString();
                    break;
                case VersionType.ST:
                    _text.text = _toyDataVersion.StVersion == null ? string.Empty : _toyDataVersion.StVersion.ToString();
                    break;
                case VersionType.MacAddress:
                    // The MAC address and app version are already strings, so they are assigned
                    // without conversion.
                    _text.text = _toyDataVersion.MacAddress;
                    break;
                case VersionType.App:
                    _text.text = _toyDataVersion.AppVersion;
                    break;
            }
        }
    }
}
