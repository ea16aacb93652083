/*
 * Failure 0 and Success 1, the same numbers as Status.Failure and Status.Success.
 */
namespace ParadoxNotion
{
	public enum CompactStatus
	{
		Failure,
		Success
	}
}
