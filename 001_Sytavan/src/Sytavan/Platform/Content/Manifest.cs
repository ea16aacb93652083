using System;
using System.Collections.Generic;

namespace Sytavan.Platform.Content
{
  /// <summary>
  /// The files of a bundle.
  /// </summary>
  [Serializable()]
  public class Manifest
  {
    public List<Asset> Assets = new List<Asset> ();
  }
}
