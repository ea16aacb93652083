/*
 * Holds one report's customer ID, app, updater and firmware version strings, battery level, and
 * hero name and power, with private setters so values stay fixed after construction.
 */
using System;

namespace Sytavan.Platform.Warehouse.Spidey
{
  [Serializable]
  public class Profile
  {
    /// <summary>
    /// Each argument is stored in the property of the same position, with nulls kept as given.
    /// </summary>
    public Profile (string customerId, string appVersion, string updaterVersion, string firmwareVersion, float battery, string heroName, string heroPower)
    {
      CustomerID = customerId;
      AppVersion = appVersion;
      UpdaterVersion = updaterVersion;
      FirmwareVersion = firmwareVersion;
      Battery = battery;
      HeroName = heroName;
      HeroPower = heroPower;
    }

    public string CustomerID { get; private set; }

    public string AppVersion { get; private set; }

    public string UpdaterVersion { get; private set; }

    public string FirmwareVersion { get; private set; }

    public float Battery { get; private set; }

    public string HeroName { get; private set; }

    public string HeroPower { get; private set; }
  }
}
