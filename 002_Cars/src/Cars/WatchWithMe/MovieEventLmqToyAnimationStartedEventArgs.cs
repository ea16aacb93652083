/*
 * Carries the id of the toy animation just started, as passed to the controller.
 */
using System;

namespace Cars.WatchWithMe
{
    public class MovieEventLmqToyAnimationStartedEventArgs : EventArgs
    {
        public int AnimationId { get; set; }
    }
}
