/*
 * Plays saved scripts from a row of toggles, with toggle i playing saved slot i. Turning a toggle
 * on locks the other toggles and the nav buttons, copies that slot's bundle ids into
 * _compiledSequence and starts the animation controller. Each completion event pops the matching
 * head id. When the sequence empties, or the playing toggle is turned off, ResetInteractivity
 * unsubscribes, clears the flags, re-enables buttons according to their slots and raises
 * ScriptFinished.
 */
using System.Collections.Generic;
using System.Linq;
using Cars.Animation;
using Cars.UI.Draggable;
using Cars.Utils;
using IO;
using ModulePresentationV2;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Cars.Studio
{
    public class PlaySavedScriptBehaviour : MonoBehaviour
    {
        private ActingStudioSavedScripts _scripts = new ActingStudioSavedScripts();

        [SerializeField]
        private List<Toggle> _buttonList;

        [SerializeField]
        private List<AbstractMonitorBehaviour> _navButtons;

        [SerializeField]
        private ToggleGroup _toggleGroup;

        private Toggle _activeToggle;

        [SerializeField]
        private Cars.ToyAdapter.LMQToyAdapterContainerBehaviour _lmqToyAdapterContainer;

        [SerializeField]
        private PersistentDataFileManager _fileManager;

        [SerializeField]
        private LMQToyAnimationControllerContainerBehaviour _animationController;
         
        private DataSerializer<ActingStudioSavedScripts> _scriptsDataSerializer;

        private int _currentIndexToPlay;

        private string _path;

        private string _filename = "ActingStudioSavedScripts";

        private bool _isPlaying;

        private bool _stopRequested;

        /// <summary>
        /// Bundle ids still waiting to finish, in play order; the head is removed as each one
        /// completes.
        /// </summary>
        private List<ushort> _compiledSequence = new List<ushort>();

        public event System.EventHandler<System.EventArgs> ScriptStarted;
        public event System.EventHandler<System.EventArgs> ScriptFinished;

        void Awake()
        {
            foreach (Toggle button in _buttonList)
            {
                button.GetComponent<Toggle>().onValueChanged.AddListener(
                    delegate(bool value) 
                    { 
                        // Passes the group's first active toggle, not necessarily the toggle that
                        // fired. When the only active toggle turns off this may be null, which the
                        // off branch does not use.
                        Toggle activeToggle = _toggleGroup.ActiveToggles().FirstOrDefault();
                        Button_Reported(value, activeToggle);
                        
                    }); 
            }

            _path = _fileManager.CurrentDataPath;
            // Slots are read only once, here, so later writes to the file are not seen by this
            // component.
            _scriptsDataSerializer = new DataSerializer<ActingStudioSavedScripts>(_path, _filename);
            _scripts = _scriptsDataSerializer.DeserializeData();

            EnableButtonsWithScripts();
            EnableNavButtons();
        }

        void Button_Reported(bool toggleActive, Toggle activeToggle)
        {
            if (toggleActive)
            {
                _activeToggle = activeToggle;
                DisableInteractabilityOnButtons(activeToggle);
            }
            else
            {
                // Turning off the playing toggle is the stop path. The flag makes the next
                // completion event handled while playing reset the UI, and the toggle stays
                // disabled until then.
                _stopRequested = true;
                _activeToggle.interactable = false;
                _animationController.Stop();
                _animationController.ClearPendingAnimations();
                return;
            }

            // While a sequence is playing, a newly activated toggle only locks the buttons and
            // starts nothing.
            if (!_isPlaying)
            {
                _compiledSequence.Clear();
                // The toggle's position in _buttonList selects the saved slot. A null slot leaves
                // the sequence empty, which PlayAnimationSequence treats as immediately finished.
                _currentIndexToPlay = _buttonList.IndexOf(activeToggle);
                ActingStudioScript script = _scripts.Scripts[_currentIndexToPlay];

                if (script != null)
                {
                    foreach (AnimationManifestData animData in script.AnimationData)
                    {
                        _compiledSequence.Add((ushort)animData.BundleId);
                    }
                }

                PlayAnimationSequence();
            }
        }

        public void EnableButtonsWithScripts()
        {
            // When slots exist, every toggle index is read from Scripts, so Scripts must hold at
            // least as many slots as there are toggles.
            if (_scripts.Scripts.Count > 0)
            {
                for (int i = 0; i < _buttonList.Count; i++)
                {

                    if (_scripts.Scripts[i].AnimationData.Count > 0)
                    {
                        _buttonList[i].GetComponent<Toggle>().interactable = true;
                        _buttonList[i].GetComponent<EventTrigger>().enabled = true;
                    }
                    else
                    {
                        _buttonList[i].GetComponent<Toggle>().interactable = false;
                        _buttonList[i].GetComponent<EventTrigger>().enabled = false;
                    }
                }
            }
            else
            {
                // With no saved slots only the Toggle is disabled; the EventTrigger is left as it
                // was.
                foreach (Toggle button in _buttonList)
                {
                    button.interactable = false;
                }
            }
        }

        private void EnableNavButtons()
        {
            foreach (AbstractMonitorBehaviour button in _navButtons)
            {
                button.GetComponent<Button>().interactable = true;
                button.GetComponent<EventTrigger>().enabled = true;
            }
        }

        void PlayAnimationSequence()
        {
            // An empty sequence skips playback and restores the buttons straight away, still
            // raising ScriptFinished.
            if (_compiledSequence.Count > 0)
            {
                SubscrubeToAnimationController();
                _isPlaying = true;
                _animationController.PlayAnimation(_compiledSequence, true);
                
                ScriptStarted.Raise();
            }
            else
            {
                ResetInteractivity();
            }
        }

        void _animationController_AnimationComplete(object sender, UShortEventArgs e)
        {
            if (_isPlaying)
            {
                // Only a completion whose id matches the head is consumed. Other ids leave the
                // sequence unchanged: for example, [5,7] with event 7 stays [5,7].
                if (_compiledSequence.Count > 0 && e.USHORT == _compiledSequence[0])
                {
                    _compiledSequence.RemoveAt(0);
                }

                if (_compiledSequence.Count == 0 || _stopRequested)
                {
                    ResetInteractivity();
                }
            }
        }

        void ResetInteractivity()
        {
            UnsubscribeFromAnimationController();
            // Turning the toggles off fires their listeners, which run the stop branch of
            // Button_Reported and set _stopRequested. Clearing both flags after this call leaves
            // them false.
            _toggleGroup.SetAllTogglesOff();
            _isPlaying = false;
            _stopRequested = false;
            EnableButtonsWithScripts();
            EnableNavButtons();
            
            ScriptFinished.Raise();
        }
        
        void SubscrubeToAnimationController()
        {
            // Removing the handler first keeps it attached at most once across repeated plays.
            UnsubscribeFromAnimationController();
            _animationController.AnimationComplete += _animationController_AnimationComplete;
        }
        
        void UnsubscribeFromAnimationController()
        {
            if (_animationController != null)
            {
                _animationController.AnimationComplete -= _animationController_AnimationComplete;
            }
        }

        /// <summary>
        /// The pressed toggle stays usable so the player can turn it off to stop playback.
        /// </summary>
        public void DisableInteractabilityOnButtons(Toggle buttonHit)
        {
            foreach (Toggle toggle in _buttonList)
            {
                if (toggle != buttonHit)
                {
                    toggle.interactable = false;
                    toggle.GetComponent<EventTrigger>().enabled = false;
                }
            }

            foreach (AbstractMonitorBehaviour button in _navButtons)
            {
                button.GetComponent<Button>().interactable = false;
                button.GetComponent<EventTrigger>().enabled = false;
            }
        }
    }
}
