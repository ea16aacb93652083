/*
 * Parses a dotted version string into exactly three integers and prints them back joined by dots,
 * so "1" prints as "1.0.0".
 */
using System;

namespace Sytavan.Platform
{
  /// <summary>
  /// A semantic version "major.minor.patch"; missing parts read as 0.
  /// </summary>
  [Serializable()]
  public class Semver
  {
    private readonly int[] _parts = new int[3];

    public Semver (string version)
    {
      var parts = (version ?? string.Empty).Split ('.');
      for (var i = 0; i < _parts.Length && i < parts.Length; i++) {
        // Text after '-' or '+' is dropped, so "2.4.1-beta" gives patch 1. A part that fails to
        // parse stays 0, and null reads as "".
        int.TryParse (parts [i].Split ('-', '+') [0], out _parts [i]);
      }
    }

    public int Major { get { return _parts [0]; } }

    public int Minor { get { return _parts [1]; } }

    public int Patch { get { return _parts [2]; } }

    public override string ToString ()
    {
      return string.Join (".", Array.ConvertAll (_parts, p => p.ToString ()));
    }
  }
}
