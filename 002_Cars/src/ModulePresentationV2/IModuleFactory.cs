/*
 * Factory that shows and hides a module and reports Started and Ended.
 */
using System;

namespace ModulePresentationV2
{
    public interface IModuleFactory
    {
		event EventHandler<EventArgs> Started;
		event EventHandler<ModuleFactoryEndedEventArgs> Ended;
        void Show ();
        void Hide ();
    }
}
