/*
 * Reports through a Reported event and is released with CleanUp.
 */
using ConditionsV2;
using System;

namespace ModulePresentationV2
{
    public interface IMonitor
    {
        event EventHandler<EventArgs> Reported;

        void CleanUp();
    }
}
