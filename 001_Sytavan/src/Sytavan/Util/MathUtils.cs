/*
 * Holds a float clamp helper.
 */
namespace Sytavan.Util
{
    public static class MathUtils
    {
        public static float Clamp(float value, float min, float max)
        {
            return value < min ? min : value > max ? max : value;
        }
    }
}
