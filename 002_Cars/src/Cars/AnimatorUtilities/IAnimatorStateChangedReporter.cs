using System;

namespace Cars.AnimatorUtilities
{
    /// <summary>
    /// Tells when an animator enters and leaves its states.
    /// </summary>
    public interface IAnimatorStateChangedReporter
    {
        event EventHandler<AnimatorStateChangedEventArgs> StateEntered;
        event EventHandler<AnimatorStateChangedEventArgs> StateExited;
    }
}
