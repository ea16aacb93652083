/*
 * Stores the blackboard language string through PlayerPrefsAdapter, under the key held by the
 * selected SytavanPrefEnumSelector, then ends with success.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using ValneRen;

namespace Cars.SMActionTasks.Settings
{
    public class SetPendingLanguageActionTask : ActionTask
    {
        [RequiredField]
        public BBParameter<string> _languageData;
        [RequiredField]
        public BBParameter<SytavanPrefEnumSelector> _languagePrefKey;

        protected override void OnExecute()
        {
            PlayerPrefsAdapter.SetString(_languagePrefKey.value.Key, _languageData.value);
            EndAction(true);
        }
    }
}
