using NodeCanvas.Framework;
using ParadoxNotion.Design;
using ValneRen;
using System;

namespace Cars.SMActionTasks.SytavanPrefActions
{
    /// <summary>
    /// Stores a fixed string under the key resolved from category and enum member name.
    /// </summary>
    [Category("SytavanPref Actions")]
    public class ValneRenSetStringActionTask : ActionTask
    {
        // Old PlayerPref Stuff, since we know what Enum keys we are using ahead of time you can just give them a Key and value
        public SytavanPrefKeyCategory category;
        public string enumKeyName;
        public int enumKeyIndex;

        private Enum key;

        public string _valueToSet = string.Empty;

        protected override string OnInit()
        {
            // The key is resolved once at init; an unknown member name makes Enum.Parse throw.
            key = (Enum)Enum.Parse(SytavanPrefProvider.GetKeyType(category), enumKeyName);
            return base.OnInit();
        }

        protected override void OnExecute()
        {
            // Force Null values to an Empty string
            if (_valueToSet == null)
            {
                _valueToSet = string.Empty;
            }

            PlayerPrefsAdapter.SetString(key, _valueToSet);
            EndAction(true);
        }
    }
}
