/*
 * Sets each listed button's interactable flag from the value list, then ends with success.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Cars.SMActionTasks
{
    [Category("Button Interactable")]
    public class SetButtonInteractableActionTask : ActionTask
    {
        [RequiredField]
        public BBParameter<List<Button>> _buttonList;
        [RequiredField]
        public List<string> _buttonNames = new List<string>();
        [RequiredField]
        public List<bool> _buttonValues = new List<bool>();

        protected override void OnExecute()
        {
            // Buttons and values are paired by index, so _buttonValues needs at least as many
            // entries as there are buttons. With values [true, false], button 0 is enabled and
            // button 1 is disabled.
            for (int index = 0; index < _buttonList.value.Count; index++)
            {
                _buttonList.value[index].interactable = _buttonValues[index];
            }

            base.OnExecute();
            EndAction(true);
        }
    }
}
