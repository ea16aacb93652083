using System;
using System.Collections.Generic;

namespace Sytavan.Platform.Content
{
  /// <summary>
  /// One file of a bundle: its path inside the bundle, its MD5 in lowercase hex and its metadata
  /// pairs, in the order the service lists them.
  /// </summary>
  [Serializable()]
  public class Asset
  {
    public string File;

    public string MD5;

    public List<AssetMetadata> Metadata = new List<AssetMetadata> ();
  }

  [Serializable()]
  public class AssetMetadata
  {
    public string Key;

    public string Value;
  }
}
