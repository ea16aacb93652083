using System;

namespace Sytavan.Platform.Content
{
  /// <summary>
  /// A named set of content files, as the content service describes it.
  /// </summary>
  [Serializable()]
  public class Bundle
  {
    public string Name;

    public Manifest Manifest = new Manifest ();
  }
}
