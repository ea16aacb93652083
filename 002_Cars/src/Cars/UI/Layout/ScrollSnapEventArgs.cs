/*
 * Carries the page number that a scroll snap reports when it settles on a page.
 */
using System;

namespace Cars.UI.Layout
{
    public class ScrollSnapEventArgs : EventArgs
    {
        public ScrollSnapEventArgs(int page)
        {
            Page = page;
        }

        public int Page { get; set; }
    }
}
