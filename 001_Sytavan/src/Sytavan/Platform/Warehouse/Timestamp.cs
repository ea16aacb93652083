/*
 * Produces UTC round-trip timestamp strings and parses them back into DateTime.
 */
using System;

namespace Sytavan.Platform.Warehouse
{
  public class Timestamp
  {
    public static string Now
    {
      get { return ToString (DateTime.UtcNow); }
    }

    public static DateTime Parse (string timestamp)
    {
      return DateTime.Parse(timestamp);
    }

    public static string ToString (DateTime timestamp)
    {
      // ToUniversalTime treats Unspecified-kind values as local time before converting.
      return timestamp.ToUniversalTime ().ToString ("O");
    }
  }
}
