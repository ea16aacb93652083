/*
 * Decides when the rate-me dialog appears, from a launch count and a minimum launch threshold.
 * Evaluate reads the count, and when it qualifies it asks the injected IShowable to show the
 * dialog. It then flags this instance so it never shows again.
 */
using UnityEngine;

namespace RateMeDialog
{
    public class RateMeDialogShower : IRateMeDialogShower
    {
        private ILaunchCountProvider _launchCount;
        private IShowable _showable;
        /// <summary>
        /// Held only in memory, so a new instance or a new session can show the dialog again.
        /// </summary>
        private bool _hasShown;

        public RateMeDialogShower(ILaunchCountProvider prefs, IShowable showable)
        {
            _launchCount = prefs;
            _showable = showable;
        }

        public int MinimumLaunches { get; set; }

        public void Evaluate()
        {
            var count = _launchCount.LaunchCount;

            if (ShouldShow(count))
            {
                _showable.Show();
                _hasShown = true;
            }
        }

        private bool ShouldShow(int count)
        {
            return IsCorrectCount(count) && !_hasShown;
        }

        private bool IsCorrectCount(int count)
        {
            // With MinimumLaunches 3: counts 3, 5, 8 and 13 pass, count 4 fails because it is not
            // Fibonacci, and count 2 fails because it is below the threshold.
            return count == MinimumLaunches || (count >= MinimumLaunches && IsFibbonacci(count));
        }

        // This method is for checking if in the sequence of numbers {0, 1, 2...} a number (n) is in the Fibonacci sequence
        public bool IsFibbonacci(int n)
        {
            // The loop walks the sequence 0, 1, 1, 2, 3, 5... until it passes n. For n=5, c takes
            // 0, 1, 2, 3, 5 and matches. For n=4, c jumps from 3 to 5 and the loop exits false.
            // Negative n never enters the loop.
            int a = 0;
            int b = 1;
            int c = 0;
            while (c <= n)
            {
                if (c == n)
                    return true;

                c = a + b;
                a = b;
                b = c;
            }

            return false;
        }     
    }
}
