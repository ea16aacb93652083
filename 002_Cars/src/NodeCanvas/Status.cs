/*
 * Five task results; Failure is zero, so an unset Status reads as Failure.
 */
namespace NodeCanvas
{
	public enum Status
	{
		Failure,
		Success,
		Running,
		Resting,
		Error
	}
}
