/*
 * Groups Activity entries under a type and timestamp; the list is kept by reference, so the
 * caller's later changes show here.
 */
using System;
using System.Collections.Generic;

namespace Sytavan.Platform.Warehouse.Spidey
{
  [Serializable]
  public class Event
  {
    public Event (string type, DateTime timestamp, List<Activity> activities)
    {
      Type = type;
      Timestamp = timestamp;
      Activities = activities;
    }

    public string Type { get; private set; }

    public DateTime Timestamp { get; private set; }

    public List<Activity> Activities { get; private set; }
  }
}
