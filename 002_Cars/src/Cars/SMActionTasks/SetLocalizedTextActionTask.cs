/*
 * Looks up the localized string for the blackboard key once, at init, through I2 Localization.
 * Each execute writes that cached string into a UI Text.
 */
using NodeCanvas.Framework;
using NodeCanvas.StateMachines;
using ParadoxNotion.Design;
using UnityEngine.UI;

namespace Cars.SMActionTasks
{
    public class SetLocalizedTextActionTask : ActionTask
    {
        [RequiredField]
        public BBParameter<Text> _text = new BBParameter<Text>();
        [RequiredField]
        public BBParameter<string> _localizationKey = new BBParameter<string>();

        private string localizedString;

        protected override string OnInit()
        {
            localizedString = I2.Loc.ScriptLocalization.Get(_localizationKey.value);
            return base.OnInit();
        }

        protected override void OnExecute()
        {
            // Because the lookup is cached, a change of key or language after init is not picked
            // up here.
            _text.value.text = localizedString;
            EndAction(true);
        }
    }
}
