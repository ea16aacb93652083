/*
 * Selects the dropdown entry whose language string equals the toy data provider's ToyLanguage,
 * refreshes the shown caption and ends with success.
 */
using Cars.ToyData;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Cars.SMActionTasks.SytavanPrefActions
{
    public class SetDropdownToToyLanguage : ActionTask
    {
        [RequiredField]
        public BBParameter<Dropdown> _dropDown;
        [RequiredField]
        public BBParameter<ToyDataVersionProviderBehaviourContainer> _toyDataVersionProvider;
        [RequiredField]
        public BBParameter<List<string>> _languages;

        protected override void OnExecute()
        {
            // Index 0 is the fallback when no entry matches, and the first match wins. With
            // languages [en, fr, fr] and toy language fr, the dropdown shows index 1.
            int index = 0;
            for (int i = 0; i < _languages.value.Count; ++i)
            {
                if (_languages.value[i] == _toyDataVersionProvider.value.ToyLanguage)
                {
                    index = i;
                    break;
                }
            }
            _dropDown.value.value = index;
            _dropDown.value.RefreshShownValue();
            EndAction(true);
        }
    }
}
