/*
 * Holds one activity's integer ID, name and timestamp, set by the constructor and read-only
 * outside the class.
 */
using System;

namespace Sytavan.Platform.Warehouse.Spidey
{
  [Serializable]
  public class Activity
  {
    public Activity (int id, string name, DateTime timestamp)
    {
      ID = id;
      Name = name;
      Timestamp = timestamp;
    }

    public int ID { get; private set; }

    public string Name { get; private set; }

    public DateTime Timestamp { get; private set; }
  }
}
