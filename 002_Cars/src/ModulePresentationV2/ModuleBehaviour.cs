/*
 * Closes AbstractModuleBehaviour over its own concrete type and adds no members.
 */
namespace ModulePresentationV2
{
	public class ModuleBehaviour : AbstractModuleBehaviour<ModuleBehaviour>{
	}
}
