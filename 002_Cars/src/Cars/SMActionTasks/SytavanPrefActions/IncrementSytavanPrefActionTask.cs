using NodeCanvas.Framework;
using ParadoxNotion.Design;
using ValneRen;
using System;
using UnityEngine;

namespace Cars.SMActionTasks.SytavanPrefActions
{
    /// <summary>
    /// Adds one to a stored integer setting identified by category and enum member name.
    /// </summary>
    public class IncrementSytavanPrefActionTask : ActionTask
    {
        // Old PlayerPref Stuff, since we know what Enum keys we are using ahead of time you can just give them a Key and value
        public SytavanPrefKeyCategory category;
        public string enumKeyName;
        public int enumKeyIndex;

        private Enum key;

        protected override string OnInit()
        {
            // Enum.Parse throws at init when the name is not a member of the category's key type.
            key = (Enum)Enum.Parse(SytavanPrefProvider.GetKeyType(category), enumKeyName);
            return base.OnInit();
        }

        protected override void OnExecute()
        {
            int oldKeyValue = PlayerPrefsAdapter.GetInt(key);
            // A key never stored reads as the adapter's default, and one more is written back.
            oldKeyValue++;
            PlayerPrefsAdapter.SetInt(key, oldKeyValue);
            base.OnExecute();
            EndAction(true);
        }
    }
}
