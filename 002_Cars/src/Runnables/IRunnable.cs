/*
 * One parameterless Run method; IModulePresentation takes these as start and end runnables.
 */
namespace Runnables
{
	public interface IRunnable 
	{
		void Run();
	}
}
