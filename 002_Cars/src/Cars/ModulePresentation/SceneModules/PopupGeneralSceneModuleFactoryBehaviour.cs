/*
 * Sets up a general popup scene module once the base factory has loaded and shown it. Callers set
 * the public properties before loading. The properties decide which of the three buttons are
 * visible and which localization keys fill the header, the message and the button labels. OnShow
 * copies those settings onto the module and then turns the module on.
 */
using UnityEngine;
using I2.Loc;
using Cars.ModulePresentations.SceneModules;

namespace Cars.ModulePresentation.SceneModules
{
    public class PopupGeneralSceneModuleFactoryBehaviour : AbstractSceneModuleFactoryBehaviour<PopupGeneralSceneModuleBehaviour>
    {
        public bool ContinueButtonActive { get; set; }

        public bool CancelButtonActive { get; set; }

        public bool CloseButtonActive { get; set; }

        public string HeaderLocKey { get; set; }

        public string MessageLocKey { get; set; }

        public string UnlocalizedMesage { get; set; }

        public string ContinueLocKey { get; set; }

        public string CancelLocKey { get; set; }

        protected override void OnShow(PopupGeneralSceneModuleBehaviour sceneModule)
        {
            // Set button visibility
            sceneModule.ContinueButton.gameObject.SetActive(ContinueButtonActive);
            sceneModule.CancelButton.gameObject.SetActive(CancelButtonActive);
            sceneModule.CloseButton.gameObject.SetActive(CloseButtonActive);

            // Set header and message text
            sceneModule.Header = ScriptLocalization.Get(HeaderLocKey);
            // A non-empty message key takes priority. Otherwise the raw UnlocalizedMesage text is
            // shown as given, so when both are set the raw text is ignored.
            if (!string.IsNullOrEmpty(MessageLocKey))
            {
                sceneModule.Message = ScriptLocalization.Get(MessageLocKey);
            }
            else
            {
                sceneModule.Message = UnlocalizedMesage;
            }

            // Set continue and cancel button names if shown.
            if (ContinueButtonActive)
            {
                sceneModule.ContinueButtonText.text = ScriptLocalization.Get(ContinueLocKey);
            }
            if (CancelButtonActive)
            {
                sceneModule.CancelButtonText.text = ScriptLocalization.Get(CancelLocKey);
            }

            // TurnOn runs last, so the popup is turned on only after its text and buttons are set.
            sceneModule.TurnOn();
        }
    }
}		
