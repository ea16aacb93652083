/*
 * Pointer enter, exit and over phases; MouseEnter is the default.
 */
namespace ParadoxNotion
{
	public enum MouseInteractionTypes
	{
		MouseEnter,
		MouseExit,
		MouseOver
	}
}
