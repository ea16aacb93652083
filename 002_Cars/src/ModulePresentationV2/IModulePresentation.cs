/*
 * Presentation of a module that callers set up with a factory, preconditions, start and end
 * conditions and runnables, then begin with StartPresentation. End takes an integer resolution
 * code, and IsShowing tells whether the module is currently shown.
 */
using ConditionsV2;
using Runnables;
using System;

namespace ModulePresentationV2
{
	public interface IModulePresentation : IDisposable
	{		
		IModuleFactory ModuleFactory { set; }
		bool IsShowing { get; }

		event EventHandler<EventArgs> Started;
		event EventHandler<ModuleEndedEventArgs> Ended;

		void AddPrecondition (ICondition precondition);
		void AddStartCondition (IActiveCondition condition);
		void AddEndCondition (IActiveCondition condition);

		void StartPresentation();
		void End (int resolutionCode);

		void AddStartRunnable (IRunnable startRunnable);
		void AddEndRunnable (IRunnable endRunnable);
	}

}
