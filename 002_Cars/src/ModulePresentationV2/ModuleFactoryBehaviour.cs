/*
 * Concrete form of AbstractModuleFactoryBehaviour with no members of its own.
 */
namespace ModulePresentationV2
{
	public class ModuleFactoryBehaviour : AbstractModuleFactoryBehaviour
	{
	}
}
