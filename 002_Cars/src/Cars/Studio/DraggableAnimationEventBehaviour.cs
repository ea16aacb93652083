/*
 * A draggable item for one animation bundle. It shows a shortened title, exposes its manifest data
 * and animator, and forwards its button's click report as its own Clicked event. Interactivity is
 * written to a blackboard variable, and SetActiveState switches the button and dragging together.
 * CopyValues carries the animation-specific fields over to another item of the same type.
 */
using Cars.Animation;
using Cars.UI.Draggable;
using I2.Loc;
using System;
using UnityEngine;
using UnityEngine.UI;
using ModulePresentationV2;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace Cars.Studio
{
    public class DraggableAnimationEventBehaviour : AbstractDraggableObjectBehaviour
    {
        #region Events

        public event EventHandler<EventArgs> PreviewEnded;

        /// <summary>
        /// Hides the base class's Clicked event; subscribers through this type receive the event
        /// raised from the button report.
        /// </summary>
        public new event EventHandler<AbstractDraggableObjectEventArgs> Clicked;

        #endregion Events

        #region Fields

        [SerializeField]
        private Text _buttonTextField;

        [SerializeField]
        private Animator _animator;

        private string _buttonText;

        public int _bundleID;
        public ScrollRect _scrollRect;

        private AnimationManifestData _data;

        [SerializeField]
        private Blackboard _blackboard;

        [SerializeField]
        private AbstractMonitorBehaviour _buttonClickReport;

        [SerializeField]
        private Button _button;

        /// <summary>
        /// Set to 14 when a title is formatted while a Japanese or Chinese language is current.
        /// </summary>
        [SerializeField]
        private int _maxCharCount = 30;
        /// <summary>
        /// Text is split on these characters, so they are dropped from a shortened title and each
        /// kept word is followed by a single space.
        /// </summary>
        private char[] delimiterChars = { ' ', ':', '\t', '.', ',' };

        #endregion Fields

        #region Accessors

        public int BundleID { get => _bundleID; set => _bundleID = value; }

        public string ButtonText
        {
            get => _buttonText;
            set
            {
                _buttonText = value;
                // Setting the text refreshes the label with the shortened form, while the getter
                // returns the full text.
                _buttonTextField.text = GetFormattedText(_buttonText);
            }
        }

        public ScrollRect ScrollRect
        {
            get => _scrollRect;
            set => _scrollRect = value;
        }

        public AnimationManifestData Data
        {
            get => _data;
            set => _data = value;
        }

        public Animator Animator
        {
            get => _animator;
        }

        #endregion Accessors

        #region Unity Callbacks

        private void Awake()
        {
            _buttonClickReport.Reported += ButtonClickReport_Reported;
        }

        #endregion Unity Callbacks

        #region Button Methods

        private void ButtonClickReport_Reported(object sender, System.EventArgs e)
        {
            Clicked.Raise(this, new AbstractDraggableObjectEventArgs(this));
        }

        #endregion Button Methods

        #region Public Methods

        public void SetInteractable(bool value)
        {
            // Interactivity goes through the blackboard's "Interactable" variable rather than the
            // button itself.
            _blackboard.SetValue("Interactable", value);
        }

        private string GetFormattedText(string text)
        {
            // Compares only the first 6 characters of the language names.
            if (I2.Loc.LocalizationManager.CurrentLanguage.StartsWith(SystemLanguage.Japanese.ToString().Substring(0, 6), StringComparison.Ordinal)
                || I2.Loc.LocalizationManager.CurrentLanguage.StartsWith(SystemLanguage.ChineseSimplified.ToString().Substring(0, 6), StringComparison.Ordinal))
            {
                // The prefixes compared are "Japane" and "Chines", so any current language name
                // starting with "Chines" also matches.
                _maxCharCount = 14;
            }

            if (text.Length <= _maxCharCount)
            {
                return text;
            }
            else
            {
                // For "Drive to the garage and back again" (34 characters, limit 30), the loop
                // builds "Drive to the garage and back " (29). Adding "again" would reach 34, so
                // the trailing space is cut and the result is "Drive to the garage and back...".
                string[] wordArray = text.Split(delimiterChars);
                string str = string.Empty;
                // A first word too long for the limit is cut hard at the limit instead.
                if (wordArray[0].Length >= _maxCharCount)
                {
                    return text.Substring(0, _maxCharCount) + "...";
                }
                for (int i = 0; i < wordArray.Length; i++)
                {
                    // A word is kept only while the text so far plus the word stays under the
                    // limit; its following space isn't counted.
                    if (str.Length + wordArray[i].Length < _maxCharCount)
                    {
                        str += wordArray[i] + " ";
                    }
                    else
                    {
                        if (str[str.Length - 2] == ',')
                        {
                            str = str.Substring(0, str.Length - 2);
                        }
                        else if (str[str.Length - 1] == ' ')
                        {
                            str = str.Substring(0, str.Length - 1);
                        }
                        str += "...";
                        break;
                    }
                }
                return str;
            }
        }

        public void SendPreviewEndedEvent()
        {
            PreviewEnded.Raise();
        }

        public void SetActiveState(bool value)
        {
            _button.interactable = value;
            // The button and dragging are switched together.
            DraggingAllowed = value;
        }

        #endregion Public Methods

        #region Clone Methods

        public override AbstractDraggableObjectBehaviour CopyValues(AbstractDraggableObjectBehaviour obj)
        {
            // Only another DraggableAnimationEventBehaviour receives values; any other type is
            // left unchanged and null is returned.
            DraggableAnimationEventBehaviour draggable = obj as DraggableAnimationEventBehaviour;

            if (draggable != null)
            {
                base.CopyValues(obj);
                draggable.ScrollRect = ScrollRect;
                draggable.BundleID = BundleID;
                // Assigning ButtonText runs the setter, so the copy's label is shortened with the
                // copy's own limit.
                draggable.ButtonText = ButtonText;
                draggable.Data = Data;

                return obj;
            }

            return null;
        }

        #endregion Clone Methods

        #region IDisposable

        private void OnDestroy()
        {
            if (_buttonClickReport != null)
            {
                _buttonClickReport.Reported -= ButtonClickReport_Reported;
            }
        }

        #endregion IDisposable
    }
}
