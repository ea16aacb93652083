/*
 * Trophy tile that is earned only when the stored completion fraction for its key reaches 1, in
 * which case the full image is shown. The title is set from the localized name. Clicks and drag
 * forwarding follow the same rules as the progress tile: a release counts as a click only when no
 * drag is under way, and drag start and end go to the list's ScrollRect.
 */
namespace Cars.Achievements
{
    using ValneRen;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.EventSystems;
    using System;
    using Cars.AchievementRefactor;

    public class ClickableTrophyBehaviour : AbstractClickableAchievementBehaviour
    {
        [SerializeField]
        private Text _titleText;
        private bool _earned;

        public override event EventHandler<EventArgs> OnBeginScroll;

        public override event EventHandler<EventArgs> OnClick;

        public override bool Earned
        {
            get
            {
                return this._earned;
            }
        }

        public override void SetFromAchievementData(AchievementData data)
        {
            float complete = PlayerPrefsAdapter.GetFloat(data.Key);
            this._achievementKey = data.Key;
            this._image.overrideSprite = data.Image;
            this._shadowImage.overrideSprite = data.ShadowImage;

            // Compares the raw fraction, so 0.99 stays unearned and any value of 1 or more is
            // earned. The shadow image is not toggled here.
            this._image.gameObject.SetActive(complete >= 1f);
            this._earned = complete >= 1f;

            this._titleText.text = I2.Loc.ScriptLocalization.Get(data.LocalizationKey);
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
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
                // Marks the drag so the release that ends it is not raised as a click.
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
