/*
 * Chooses whether a timer counts real time or scaled time; Realtime is the default.
 */
namespace Cars.Utils
{
	public enum TimerType
	{
		Realtime,
		TimeScaled
	}
}
