/*
 * Mouse button down or up, with MouseDown as the zero default.
 */
namespace ParadoxNotion
{
	public enum MouseClickEvent
	{
		MouseDown,
		MouseUp
	}
}
