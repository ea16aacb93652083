/*
 * Saves the studio's current script into numbered slots and loads slots back into the script
 * container, one slot per script button. Awake reads the slots from disk and seeds one empty slot
 * per button when none exist. The save and load buttons set _savingMode and choose which slot
 * buttons are enabled. A slot button then either writes the sequence player's script, asking for
 * confirmation through the overwrite panel when the slot is occupied, or rebuilds the container
 * from the slot. Changes stay in memory until OnDestroy writes them back to the file.
 */
using System.Collections.Generic;
using Cars.UI.Draggable;
using IO;
using ModulePresentationV2;
using WelvaFen;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Cars.Studio
{
    /// <summary>
    /// One saved slot: the manifest entries of a script, in play order.
    /// </summary>
    [SytavanBinarySerializable]
    public class ActingStudioScript
    {
        [SytavanBinarySerializable]
        public List<Cars.Animation.AnimationManifestData> AnimationData = new List<Cars.Animation.AnimationManifestData> ();
    }

    /// <summary>
    /// The whole save file; a slot's index in Scripts matches its button's index.
    /// </summary>
    [SytavanBinarySerializable]
    public class ActingStudioSavedScripts
    {
        [SytavanBinarySerializable]
        public List<ActingStudioScript> Scripts = new List<ActingStudioScript>();
    }

    public class ScriptsSerializationBehaviour : MonoBehaviour
    {
        private ActingStudioSavedScripts _scripts = new ActingStudioSavedScripts();

        [SerializeField]
        private PersistentDataFileManager _fileManager;

        [SerializeField]
        private BundleIDSequencePlayerBehaviour _bundleIDSequencePlayer;

        [SerializeField]
        private AbstractMonitorBehaviour _saveButton;

        [SerializeField]
        private AbstractMonitorBehaviour _loadButton;

        [SerializeField]
        private List<AbstractMonitorBehaviour> _scriptButtons;

        /// <summary>
        /// True after the save button reports and false after load; it decides what a slot button
        /// does.
        /// </summary>
        private bool _savingMode;

        [SerializeField]
        private CategoryContentPopulatorBehaviour _contentPopulator;

        [SerializeField]
        private DraggableObjectContainerReorderableListBehaviour _scriptContainer;

        [SerializeField]
        private ScrollRect _scriptScrollRect;

        private DataSerializer<ActingStudioSavedScripts> _scriptsDataSerializer;

        private string _path;
        private string _filename = "ActingStudioSavedScripts";

        [SerializeField]
        private GameObject _overwriteSavePanel;

        [SerializeField]
        private AbstractMonitorBehaviour _continueButton;

        [SerializeField]
        private AbstractMonitorBehaviour _cancelButton;

        [SerializeField]
        private Animator _overwritePanelAnimator;

        /// <summary>
        /// The slot awaiting overwrite confirmation, read when continue is pressed.
        /// </summary>
        private int _currentScriptIndex;
        [SerializeField]
        private AbstractMonitorBehaviour _scriptSavedReporter;
        
        void Awake()
        {
            foreach(AbstractMonitorBehaviour button in _scriptButtons)
            {
                button.Reported += ScriptButton_Reported;
            }

            _saveButton.Reported += SaveButton_Reported;
            _loadButton.Reported += LoadButton_Reported;

            _path = _fileManager.CurrentDataPath;
            _scriptsDataSerializer = new DataSerializer<ActingStudioSavedScripts>(_path, _filename);
            _scripts = _scriptsDataSerializer.DeserializeData();

            if (_scripts.Scripts.Count <= 0)
            {
                for (int i = 0; i < _scriptButtons.Count; i++)
                {
                    _scripts.Scripts.Add(new ActingStudioScript());
                }
            }
        }

        void SaveButton_Reported (object sender, System.EventArgs e)
        {
            _savingMode = true;
            // Enables one button per slot, empty or not, so any slot can be written. This reads
            // _scriptButtons[i] for each slot, so slots must not outnumber buttons.
            for (int i = 0; i < _scripts.Scripts.Count; i++)
            {
                _scriptButtons[i].GetComponent<Button>().interactable = true;
                _scriptButtons[i].GetComponent<EventTrigger>().enabled = true;
            }
        }

        void LoadButton_Reported (object sender, System.EventArgs e)
        {
            _savingMode = false;
            for (int i = 0; i < _scripts.Scripts.Count; i++)
            {
                // Only slots holding animations can be loaded.
                _scriptButtons[i].GetComponent<Button>().interactable = _scripts.Scripts[i].AnimationData.Count > 0;
                _scriptButtons[i].GetComponent<EventTrigger>().enabled = _scripts.Scripts[i].AnimationData.Count > 0;
            }
        }

        void ScriptButton_Reported (object sender, System.EventArgs e)
        {
            AbstractMonitorBehaviour scriptButton = sender as AbstractMonitorBehaviour;

            // The slot index is the sender's position in _scriptButtons.
            int listIndex = _scriptButtons.IndexOf(scriptButton);

            if (_savingMode)
            {
                // An occupied slot is not written until continue is pressed. The confirmation
                // handlers are attached only while the panel is up.
                if (_scripts.Scripts[listIndex].AnimationData.Count > 0)
                {
                    _overwriteSavePanel.SetActive(true);
                    _overwritePanelAnimator.SetBool("on", true);
                    _currentScriptIndex = listIndex;
                    RegisterForSaveConfirmationButtons();
                }
                else
                {
                    WriteScriptData(listIndex);
                }
            }
            else
            {
                if (listIndex <= _scripts.Scripts.Count - 1)
                {
                    // Empties the container first, so the slot replaces the current script instead
                    // of being appended to it.
                    _scriptContainer.ClearScript();
                    ActingStudioScript loadedScript = _scripts.Scripts[listIndex];
                    foreach (Cars.Animation.AnimationManifestData data in loadedScript.AnimationData)
                    {
                        DraggableAnimationEventBehaviour draggable = _contentPopulator.CreateDraggable(data);
                        _scriptContainer.AddDraggableObject(draggable);
                        // Resets each new draggable to unit scale after it joins the container.
                        draggable.GetComponent<RectTransform>().localScale = Vector3.one;
                    }
                    // Scrolls the script list to its top.
                    _scriptScrollRect.verticalNormalizedPosition = 1.0f;
                }
            }
        }

        void WriteScriptData(int listIndex)
        {
            ActingStudioScript data = new ActingStudioScript();
            // Copies the player's current script into a new list, so the slot holds its own list
            // object.
            data.AnimationData = new List<Cars.Animation.AnimationManifestData> (_bundleIDSequencePlayer.GetScriptAsAnimationManifestDataList());
            // An empty script leaves the slot untouched, but the saved report below still fires.
            if (data.AnimationData.Count > 0)
            {
                // Grows Scripts up to the index: with 3 slots and index 5, slots 3, 4 and 5 are
                // added before slot 5 is replaced.
                while(_scripts.Scripts.Count - 1 < listIndex)
                {
                    _scripts.Scripts.Add(new ActingStudioScript());
                }
                _scripts.Scripts[listIndex] = data;
            }

            _scriptSavedReporter.OnReported(System.EventArgs.Empty);
        }

        void ContinueButton_Reported (object sender, System.EventArgs e)
        {
            // Detaching both handlers here and on cancel keeps them from firing on a later,
            // unrelated press.
            UnregisterForSaveConfirmationButtons();
            _overwriteSavePanel.SetActive(false);
            _overwritePanelAnimator.SetBool("on", false);
            WriteScriptData(_currentScriptIndex);
        }

        void CancelButton_Reported (object sender, System.EventArgs e)
        {
            UnregisterForSaveConfirmationButtons();
            _overwriteSavePanel.SetActive(false);
        }

        void RegisterForSaveConfirmationButtons()
        {
            _continueButton.Reported += ContinueButton_Reported;
            _cancelButton.Reported += CancelButton_Reported;
        }

        void UnregisterForSaveConfirmationButtons()
        {
            _continueButton.Reported -= ContinueButton_Reported;
            _cancelButton.Reported -= CancelButton_Reported;
        }

        /// <summary>
        /// This is the only write back to disk; saves and overwrites made during the session
        /// persist when this component is destroyed.
        /// </summary>
        void OnDestroy()
        {
            _scriptsDataSerializer.SerializeData(_scripts);

            if (_scriptButtons != null)
            {
                foreach (AbstractMonitorBehaviour button in _scriptButtons)
                {
                    button.Reported -= ScriptButton_Reported;
                }
            }
            
            _saveButton.Reported -= SaveButton_Reported;
            _loadButton.Reported -= LoadButton_Reported;
        }
    }
}
