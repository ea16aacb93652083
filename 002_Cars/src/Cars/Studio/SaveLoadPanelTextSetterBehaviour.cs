/*
 * Sets the save/load panel's texts from localization keys. The subtitle is set once at Start, and
 * the title switches to the save or load string each time the matching button reports. Both
 * handlers are detached in OnDestroy.
 */
using ModulePresentationV2;
using UnityEngine;
using UnityEngine.UI;

using I2.Loc;

namespace Cars.Studio
{
    public class SaveLoadPanelTextSetterBehaviour : MonoBehaviour
    {
        [SerializeField]
        Text _titleText;

        [SerializeField]
        Text _subtitleText;

        [SerializeField]
        AbstractMonitorBehaviour _saveButton;

        [SerializeField]
        AbstractMonitorBehaviour _loadButton;

        [SerializeField]
        string _saveLocalizationKey;

        [SerializeField]
        string _loadLocalizationKey;

        [SerializeField]
        string _chooseScriptKey;

        void Start()
        {
            // Subscribing in Start means reports raised before then leave the title unchanged.
            _saveButton.Reported += _saveButton_Reported;
            _loadButton.Reported += _loadButton_Reported;

            _subtitleText.text = ScriptLocalization.Get (_chooseScriptKey);
        }

        void _saveButton_Reported (object sender, System.EventArgs e)
        {
            // The title always reflects whichever button reported last.
            _titleText.text = ScriptLocalization.Get (_saveLocalizationKey);
        }

        void _loadButton_Reported (object sender, System.EventArgs e)
        {
            _titleText.text = ScriptLocalization.Get (_loadLocalizationKey);
        }

        void OnDestroy()
        {
            if (_saveButton != null)
            {
                _saveButton.Reported -= _saveButton_Reported;
            }
            
            if (_loadButton != null)
            {
                _loadButton.Reported -= _loadButton_Reported;
            }
        }
    }
}
