using System;

namespace Sytavan.Platform.Warehouse
{
  /// <summary>
  /// Base of every logged event: the session it belongs to, the mode it happened in, and when.
  /// </summary>
  [Serializable()]
  public class BaseEvent : EventArgs
  {
    public string Session = Stats.Session;

    public string ParentID = Stats.Mode;

    public string Timestamp = Warehouse.Timestamp.Now;
  }
}
