/*
 * Stores the name of a missing type and a recovery state string.
 */
namespace ParadoxNotion.Serialization
{
	public interface IMissingRecoverable
	{
		string missingType { get; set; }
		string recoveryState { get; set; }
	}
}
