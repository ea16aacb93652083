/*
 * Carries the UpdateState that a strategy reports through its UpdateStateChanged event.
 */
using System;

namespace Cars.ToyUpdate.Strategies
{
    public class UpdateStateEventArgs : EventArgs
    {
        public UpdateStateEventArgs(UpdateState type)
        {
            UpdateType = type;
        }

        public UpdateState UpdateType { get; private set; }
    }
}
