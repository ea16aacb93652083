/*
 * Down, Up or Pressed states for a press; Down is the default.
 */
namespace ParadoxNotion
{
	public enum PressTypes
	{
		Down,
		Up,
		Pressed
	}
}
