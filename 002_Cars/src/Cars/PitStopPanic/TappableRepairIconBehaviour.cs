/*
 * A tappable icon in the repair tray that holds its repair type, sprites, repair value and a combo
 * multiplier shown through the animator. One static selection is shared by every icon. A press
 * selects an icon, and pressing it again or pressing another icon deselects it. Releasing the
 * selected icon raises `RepairIconClicked`. `Apply` plays the applied state; when the state
 * reporter fires, the icon raises `Applied` and asks its spawner to destroy it. `Spawner` must be
 * set before that report.
 */
using Cars.AnimatorUtilities;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Cars.PitStopPanic
{
    public class TappableRepairIconBehaviour : MonoBehaviour, IPointerDownHandler,IPointerUpHandler
    {

        #region Private Fields

        [SerializeField]
        Image _iconImage;
        [SerializeField]
        Animator _animator;
        [SerializeField]
        ReportOnAnimatorStateEnteredBehaviour _stateReporter;
        /// <summary>
        /// Shared by all icons, so at most one icon is selected at a time; `Reset` clears it, for
        /// example between games.
        /// </summary>
        static TappableRepairIconBehaviour _selectedIcon;

        bool _isApplied = false;
        bool _selected;
        /// <summary>
        /// Starts at 1, so two fresh icons merge into a multiplier of 2.
        /// </summary>
        int _multiplier = 1;
        int _repairValue;
        Sprite _inactiveSprite;
        Sprite _activeSprite;
        public RepairType _repairType;
        RepairIconSpawnerTrayManagerBehaviour _spawner;
        #endregion

        #region Public Properties

        public bool IsApplied
        {
            get { return _isApplied; }
        }

        public static TappableRepairIconBehaviour SelectedIcon
        {
            get { return _selectedIcon; }
        }
        
        public static void Reset()
        {
            _selectedIcon = null;
        }

        public Animator Animator
        {
            get { return _animator;}
        }

        public bool Selected
        {
            get
            {
                return _selectedIcon == this;
            }
        }

        public RepairType RepairType
        {
            get { return _repairType; }
        }

        public int RepairValue
        {
            get { return _repairValue; }
        }

        public int Multiplier
        {
            get { return _multiplier; }
            // Values of zero or less are ignored. The animator's "width" integer follows the
            // multiplier, so a combo icon is drawn wider.
            set
            {
                if(value > 0)
                {
                    _multiplier = value;
                    _animator.SetInteger("width", _multiplier);
                }
            }
        }

        #endregion

        #region Events
        public event EventHandler<System.EventArgs> RepairIconClicked;
        public event EventHandler<System.EventArgs> RepairIconReleased;
        public event EventHandler<EventArgs> Applied;
        #endregion

        #region MonoBehaviour Methods

        void Start()
        {
            _stateReporter.Reported += _stateReporter_Reported;
        }

        #endregion

        #region Public methods
        public void InitializeIcon(RepairType repairType, Sprite activeSprite, Sprite inactiveSprite, int repairValue)
        {
            _repairType = repairType;
            _activeSprite = activeSprite;
            _inactiveSprite = inactiveSprite;
            _repairValue = repairValue;
            // A new icon shows the inactive sprite.
            _iconImage.sprite = _inactiveSprite;
        }
        #endregion

        #region Event Responses

        public void OnPointerDown(PointerEventData eventData)
        {
            // Icons with no repair type ignore taps.
            if (_repairType == RepairType.None)
            {
                return;
            }
            Press();
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // A release counts only on the icon that is currently selected.
            if (_selectedIcon == this)
            {
                Release();
            }
        }

        void Press()
        {
            // Trace: tapping A selects it. Tapping A again deselects it and returns, leaving
            // nothing selected. Tapping B while A is selected deselects A and then selects B.
            bool tappedAgain = _selectedIcon == this;
            if (_selectedIcon != null)
            {
                _selectedIcon.Deselect();
                if (tappedAgain)
                {
                    return;
                }
            }
            if (_selectedIcon != this)
            {
                _selectedIcon = this;
                _animator.SetTrigger("press");
            }
        }

        void Release()
        {
            if (_selectedIcon == this)
            {
                _animator.SetTrigger("release");
                // The click is raised on release, not on press, so the selection can be watched
                // before it is committed.
                RepairIconClicked.Raise(this, System.EventArgs.Empty);
            }
        }

        void Deselect()
        {
            _selectedIcon = null;
            _animator.SetTrigger("deselect");
            RepairIconReleased.Raise(this, System.EventArgs.Empty);
        }

        public void Apply()
        {
            _animator.SetBool("applied", true);
            _isApplied = true;
        }
        #endregion

        /// <summary>
        /// `Applied` is raised before destruction so listeners can drop the icon while it still
        /// exists.
        /// </summary>
        void _stateReporter_Reported(object sender, EventArgs e)
        {
            Applied.Raise(this, System.EventArgs.Empty);
            _spawner.DestroyIcon(this);
            _isApplied = false;
        }

        void OnDestroy()
        {
            // Clears the shared selection so it never points at a destroyed icon.
            if(_selectedIcon == this)
            {
                _selectedIcon = null;
            }

            if (_stateReporter != null)
            {
                _stateReporter.Reported -= _stateReporter_Reported;
            }
        }

        public RepairIconSpawnerTrayManagerBehaviour Spawner {
            get { return _spawner; }
            set { _spawner = value; }
        }
    }
}
