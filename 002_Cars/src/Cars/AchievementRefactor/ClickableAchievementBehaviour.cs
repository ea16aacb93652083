/*
 * Achievement tile that shows partial progress. SetFromAchievementData reads the stored completion
 * fraction for the entry's key and truncates it to a whole percent. That percent sets the slider,
 * the percent label, and whether the fill image or the full image is shown. Pointer-up raises
 * OnClick unless a drag is under way, and drag start and end are passed on to the list's
 * ScrollRect.
 */
namespace Cars.AchievementRefactor
{
    using System;
    using Cars.Achievements;
    using ValneRen;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    public class ClickableAchievementBehaviour : AbstractClickableAchievementBehaviour
    {
        [SerializeField]
        private Image _fillImage;
        [SerializeField]
        private Text _percentageText;
        [SerializeField]
        private Slider _fillSlider;
        private bool _earned;

        public override event EventHandler<EventArgs> OnClick;

        public override event EventHandler<EventArgs> OnBeginScroll;

        public override bool Earned
        {
            get
            {
                return this._earned;
            }
        }

        public Image FillImage
        {
            get
            {
                return this._fillImage;
            }
            set
            {
                this._fillImage = value;
            }
        }

        /// <summary>
        /// The slider's value, which holds the stored fraction rather than a percent.
        /// </summary>
        public float Percentage
        {
            get
            {
                return this._fillSlider.value;
            }
        }

        public override void SetFromAchievementData(AchievementData data)
        {
            this._image.overrideSprite = data.Image;
            this._shadowImage.overrideSprite = data.ShadowImage;
            this._fillImage.overrideSprite = data.Image;

            this._achievementKey = data.Key;
            float complete = PlayerPrefsAdapter.GetFloat(data.Key);
            // Truncates the fraction: 0.5 gives 50, which shows the fill image and "50%". 0.999
            // gives 99 and is still not earned. Only a stored 1.0 gives 100, the earned state with
            // the full image.
            int percentCompleteInt = (int)(complete * 100);

            bool displayIcon = percentCompleteInt != 100;
            // At 0 the fill image shows but the percent label is hidden.
            bool displayPercentage = percentCompleteInt != 100 && percentCompleteInt != 0;

            this._earned = percentCompleteInt == 100;

            this._percentageText.text = string.Format("{0}%", percentCompleteInt.ToString());
            this._fillSlider.value = complete;
            this._fillImage.gameObject.SetActive(displayIcon);
            this._image.gameObject.SetActive(!displayIcon);

            this._percentageText.gameObject.SetActive(displayPercentage);

            // Completed tiles are forced to white; the others keep their current tint.
            this._image.color = !displayIcon ? Color.white : this._image.color;
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            // A click needs the press to start on this tile or the pointer to still be over it,
            // and no drag in progress.
            if (this._clickStarted || this._hovering)
            {
                if (!this._dragging)
                {
                    this.OnClick.Raise(this, EventArgs.Empty);
                }
            }
        }

        public override void OnBeginDrag(PointerEventData eventData)
        {
            if (this._scrollRect != null)
            {
                this._scrollRect.OnBeginDrag(eventData);
                // Set so the pointer-up that ends this drag is not taken as a click.
                this._dragging = true;
                this.OnBeginScroll.Raise(this, EventArgs.Empty);
            }
        }

        public override void OnEndDrag(PointerEventData eventData)
        {
            if (this._scrollRect != null)
            {
                this._scrollRect.OnEndDrag(eventData);
                this._dragging = false;
            }
        }
    }
}
