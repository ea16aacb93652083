/*
 * Acts as a monitor that reports whenever the language dropdown signals a change in selection.
 */
using Cars.Settings;
using ModulePresentationV2;
using System;
using UnityEngine;

namespace Cars.UI
{
    public class ReportOnLanguageSelectionBehaviour : AbstractMonitorBehaviour
    {
        [SerializeField]
        private SetToyLanguageFromDropDown _languageDropDown;

        /// <summary>
        /// The subscription is made in Start, so any selection change raised earlier is missed.
        /// </summary>
        private void Start()
        {
            _languageDropDown.LanguageSelectionChanged += _languageDropDown_LanguageSelectionChanged;
        }

        private void _languageDropDown_LanguageSelectionChanged(object sender, EventArgs e)
        {
            OnReported(EventArgs.Empty);
        }

        /// <summary>
        /// The null check skips a dropdown already destroyed, since Unity's equality treats it as
        /// null.
        /// </summary>
        private void OnDestroy()
        {
            if (_languageDropDown != null)
            {
                _languageDropDown.LanguageSelectionChanged -= _languageDropDown_LanguageSelectionChanged;
            }
        }
    }
}
