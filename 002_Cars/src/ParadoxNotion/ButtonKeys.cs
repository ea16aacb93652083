/*
 * Three mouse buttons, Left, Right and Middle, with Left as the default.
 */
namespace ParadoxNotion
{
	public enum ButtonKeys
	{
		Left,
		Right,
		Middle
	}
}
