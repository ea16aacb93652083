using System;
using System.Text;

namespace Sytavan.Util
{
    /// <summary>
    /// Bluetooth names travel inside sistr text as Base64 of their UTF-8 bytes, so that the
    /// separators '(', ')', ';' and '=' inside a name do not break the text.
    /// </summary>
    public static class SytavanUtilities
    {
        public static string EncodeBase64SistrFriendly(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }

        public static string DecodeBase64SistrFriendly(string base64)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(base64));
        }
    }
}
