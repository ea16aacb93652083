/*
 * Shows an on sprite while a scroll snap rests on a chosen page and an off sprite otherwise, like
 * a page indicator dot.
 */
using Cars.UI.Layout;
using UnityEngine;
using UnityEngine.UI;

namespace Cars.UI
{
    public class SpriteToggleOnScrollSnapAtPage : MonoBehaviour
    {
        [SerializeField]
        private ScrollSnap _scrollSnap;

        [SerializeField]
        private Image _image;

        [SerializeField]
        private Sprite _onSprite;

        [SerializeField]
        private Sprite _offSprite;

        [SerializeField]
        private int _page;

        private void Awake()
        {
            _scrollSnap.PageSnapChange += ScrollSnap_PageSnapChange;
        }

        /// <summary>
        /// Example with _page 2: a snap to page 2 shows the on sprite, and a snap to page 0 shows
        /// the off sprite.
        /// </summary>
        private void ScrollSnap_PageSnapChange(object sender, ScrollSnapEventArgs e)
        {
            if (e.Page == _page)
            {
                _image.sprite = _onSprite;
            }
            else if (_image.sprite != _offSprite)
            {
                _image.sprite = _offSprite;
            }
        }

        private void OnDestroy()
        {
            if (_scrollSnap != null)
            {
                _scrollSnap.PageSnapChange -= ScrollSnap_PageSnapChange;
            }
        }
    }
}
