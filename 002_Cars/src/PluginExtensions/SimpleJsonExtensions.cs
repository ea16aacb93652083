/*
 * Reads and writes a JSON node's string value as a byte.
 */
using I2.Loc.SimpleJSON;

namespace PluginExtensions
{
    public static class SimpleJsonExtensions
    {
        /// <summary>
        /// Returns 0 when the value does not parse as 0 to 255, so "300" or "abc" give 0 while "42"
        /// gives 42.
        /// </summary>
        public static byte GetAsByte(this JSONNode node)
        {
            byte value = 0;
            if (byte.TryParse(node.Value, out value))
                return value;
            return 0;
        }

        public static void SetAsByte(this JSONNode node, byte value)
        {
            node.Value = value.ToString();
        }
    }
}
