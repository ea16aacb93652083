using System;

namespace Cars.Utils
{
	/// <summary>
	/// The xoroshiro128+ generator, seeded from the clock.
	/// </summary>
	public class XoroshiroRandomNumberGenerator : IRandomNumberGenerator
	{
		private ulong _s0;
		private ulong _s1;

		public XoroshiroRandomNumberGenerator()
		{
			UpdateSeed();
		}

		public ulong RNGMaximum
		{
			get { return ulong.MaxValue; }
		}

		public ulong NextRandom()
		{
			var s0 = _s0;
			var s1 = _s1;
			var result = s0 + s1;
			s1 ^= s0;
			_s0 = RotateLeft(s0, 55) ^ s1 ^ (s1 << 14);
			_s1 = RotateLeft(s1, 36);
			return result;
		}

		/// <summary>
		/// A roll of a die with the given number of sides, from addon to sides - 1 + addon.
		/// </summary>
		public ulong RandomDice(ulong sides, ulong addon = 1)
		{
			return NextRandom() % sides + addon;
		}

		/// <summary>
		/// A number from min to max, both included.
		/// </summary>
		public ulong RandomRange(ulong min, ulong max)
		{
			var span = max - min + 1;
			return span == 0 ? NextRandom() : min + NextRandom() % span;
		}

		public float NextFloat()
		{
			return (NextRandom() >> 40) / (float)(1UL << 24);
		}

		public void UpdateSeed()
		{
			// splitmix64 spreads the clock over both words of the state, which must not be zero.
			var seed = (ulong)DateTime.UtcNow.Ticks;
			_s0 = SplitMix(ref seed);
			_s1 = SplitMix(ref seed) | 1UL;
		}

		private static ulong SplitMix(ref ulong x)
		{
			x += 0x9E3779B97F4A7C15UL;
			var z = x;
			z = (z ^ (z >> 30)) * 0xBF58476D1CE4E5B9UL;
			z = (z ^ (z >> 27)) * 0x94D049BB133111EBUL;
			return z ^ (z >> 31);
		}

		private static ulong RotateLeft(ulong x, int k)
		{
			return (x << k) | (x >> (64 - k));
		}
	}
}
