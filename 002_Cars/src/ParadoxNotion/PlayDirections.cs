/*
 * Forward, backward or toggle direction; Forward is the default.
 */
namespace ParadoxNotion
{
	public enum PlayDirections
	{
		Forward,
		Backward,
		Toggle
	}
}
