/*
 * Five arithmetic operations from Set to Divide; Set is the default.
 */
namespace ParadoxNotion
{
	public enum OperationMethod
	{
		Set,
		Add,
		Subtract,
		Multiply,
		Divide
	}
}
