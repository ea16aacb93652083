using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Cars.UI.Layout
{
    /// <summary>
    /// Pages a horizontal scroll view: when a drag ends, the view settles on the nearest page, and
    /// a new page is announced.
    /// </summary>
    public class ScrollSnap : MonoBehaviour, IEndDragHandler
    {
        [SerializeField]
        private ScrollRect _scrollRect;

        [SerializeField]
        private int _pageCount;

        private int _page;

        public event EventHandler<ScrollSnapEventArgs> PageSnapChange;

        public void OnEndDrag(PointerEventData eventData)
        {
            int lastPage = Mathf.Max(1, _pageCount - 1);
            int page = Mathf.RoundToInt(_scrollRect.horizontalNormalizedPosition * lastPage);
            _scrollRect.horizontalNormalizedPosition = (float)page / lastPage;
            if (page != _page)
            {
                _page = page;
                PageSnapChange.Raise(this, new ScrollSnapEventArgs(page));
            }
        }
    }
}
