namespace Cars.Utils
{
	/// <summary>
	/// Random ints from the engine's generator, from 0 to maxValue inclusive.
	/// </summary>
	public class RandomIntGenerator : IRandomIntGenerator
	{
		public int GetNext(int maxValue)
		{
			return UnityEngine.Random.Range(0, maxValue + 1);
		}
	}
}
