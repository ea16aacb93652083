/*
 * Unsigned random source with a reported maximum, dice and range helpers, a float form and
 * reseeding through UpdateSeed.
 */
namespace Cars.Utils
{
    public interface IRandomNumberGenerator
    {
        ulong RNGMaximum { get; }

        ulong NextRandom();

        ulong RandomDice(ulong sides, ulong addon = 1);

        ulong RandomRange(ulong min, ulong max);

        float NextFloat();

        void UpdateSeed();
    }
}
