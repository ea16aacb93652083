using System;
using System.Collections.Generic;

namespace Sytavan.Platform.Warehouse
{
  /// <summary>
  /// A named bucket of logged events.
  /// </summary>
  [Serializable()]
  public class EventList
  {
    public string Name;

    public List<BaseEvent> Events = new List<BaseEvent> ();

    public EventList (string name)
    {
      Name = name;
    }

    public void Add (BaseEvent e)
    {
      Events.Add (e);
    }
  }
}
