/*
 * A single method that returns a random int, given an upper bound maxValue.
 */
namespace Cars.Utils
{
	public interface IRandomIntGenerator
	{
		int GetNext(int maxValue);
	}
}
