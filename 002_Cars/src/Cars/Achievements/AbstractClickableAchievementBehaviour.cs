/*
 * Base for achievement tiles in a scroll list. It implements the UI event interfaces to track
 * three flags: pointer over the tile, press started on it, and drag under way. Subclasses read
 * these flags in OnPointerUp to decide whether a release is a click. Drag movement is passed on to
 * the assigned ScrollRect, so dragging a tile scrolls the list. Selection is shown only through
 * the Animator's "Selected" bool.
 */
namespace Cars.Achievements
{
    using System;
    using Cars.AchievementRefactor;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    public abstract class AbstractClickableAchievementBehaviour : MonoBehaviour,
        IPointerDownHandler, IPointerUpHandler, IDragHandler,
        IBeginDragHandler, IEndDragHandler, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField]
        protected RectTransform _rectTransform;
        [SerializeField]
        protected Image _image;
        [SerializeField]
        protected Image _shadowImage;
        [SerializeField]
        protected Animator _animator;
        /// <summary>
        /// Set by the list after instantiation, not serialized. While it is null, drag events are
        /// not passed on.
        /// </summary>
        protected ScrollRect _scrollRect;
        protected string _achievementKey;
        protected bool _hovering;
        /// <summary>
        /// Set on press and cleared only when the pointer leaves the tile.
        /// </summary>
        protected bool _clickStarted;
        protected bool _dragging;

        public abstract event EventHandler<EventArgs> OnClick;

        public abstract event EventHandler<EventArgs> OnBeginScroll;

        public abstract bool Earned { get; }

        public RectTransform RectTransform
        {
            get
            {
                return this._rectTransform;
            }
            set
            {
                this._rectTransform = value;
            }
        }

        public Image Image
        {
            get
            {
                return this._image;
            }
            set
            {
                this._image = value;
            }
        }

        public Image ShadowImage
        {
            get
            {
                return this._shadowImage;
            }
            set
            {
                this._shadowImage = value;
            }
        }

        public string AchievementKey
        {
            get
            {
                return _achievementKey;
            }
            set
            {
                _achievementKey = value;
            }
        }

        public ScrollRect ScrollRect
        {
            get
            {
                return this._scrollRect;
            }
            set
            {
                this._scrollRect = value;
            }
        }

        /// <summary>
        /// Starts every tile unselected, before the list configures it.
        /// </summary>
        protected virtual void Awake()
        {
            this._animator.SetBool("Selected", false);
        }

        /// <summary>
        /// Subclasses fill in the images, key and earned state from one entry.
        /// </summary>
        public abstract void SetFromAchievementData(AchievementData data);

        public virtual void SetSelected(bool selected)
        {
            this._animator.SetBool("Selected", selected);
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            this._clickStarted = true;
        }

        /// <summary>
        /// Not virtual, so subclasses override only the begin and end of a drag.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
            if (this._scrollRect != null)
            {
                this._scrollRect.OnDrag(eventData);
            }
        }

        /// <summary>
        /// Empty here, so a tile type that does not override it never reports clicks.
        /// </summary>
        public virtual void OnPointerUp(PointerEventData eventData)
        {
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            this._hovering = true;
        }

        /// <summary>
        /// Leaving clears both flags, so pressing, moving off and releasing does not count as a
        /// click.
        /// </summary>
        public void OnPointerExit(PointerEventData eventData)
        {
            this._hovering = false;
            this._clickStarted = false;
        }
    }
}
