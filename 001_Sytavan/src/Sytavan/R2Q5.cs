/*
 * Declares two small enums, motor modes and roll states, each numbered from zero.
 */
namespace Sytavan
{
	public enum RawMotorMode
	{
		Stop,
		Forward,
		Reverse
	}

	public enum RollState
	{
		Stop,
		Go,
		Calib
	}
}
