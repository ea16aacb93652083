using System;

namespace Sytavan.Platform.Warehouse.Spidey
{
  [Serializable]
  public class Message
  {
    /// <summary>
    /// Profile here is Spidey.Profile from this namespace, not the device snapshot in
    /// Sytavan.Platform.Warehouse.
    /// </summary>
    public Message (string deviceID, bool isToy, Profile profile, Event ev)
    {
      DeviceID = deviceID;
      IsToy = isToy;
      Profile = profile;
      Event = ev;
    }

    public string DeviceID { get; private set; }

    public bool IsToy { get; private set; }

    public Profile Profile { get; private set; }

    public Event Event { get; private set; }
  }
}
