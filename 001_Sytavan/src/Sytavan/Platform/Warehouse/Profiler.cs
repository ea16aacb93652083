/*
 * Collects the identity of a device and its app, plus lists of firmware and bundle versions. The
 * constructor fills each identity field by calling a protected virtual getter, so a subclass
 * supplies the real values by overriding those getters. The base getters throw
 * NotImplementedException, except getFcbCrc, which returns an empty string. After construction,
 * callers add version entries through Bundle and Firmware.
 */
using System;
using System.Collections.Generic;

namespace Sytavan.Platform.Warehouse
{
  [Serializable()]
  public class Profiler
  {
    public string MACAddress;

    public string FcbCrc;

    public int Model;

    public int Chassis;

    public Stats.ID StatsID;

    public string SKU;

    public string SerialNumber;

    public Artifact App;

    public List<Artifact> Firmwares;

    public List<Artifact> Bundles;

    /// <summary>
    /// The virtual getters run during base construction, before any subclass constructor body, so
    /// overrides cannot rely on state that body sets. Firmwares and Bundles are created last, so an
    /// override must not call Bundle or Firmware.
    /// </summary>
    public Profiler ()
    {
      MACAddress = getMACAddress ();
      FcbCrc = getFcbCrc ();
      Model = getModel ();
      Chassis = getChassis ();
      StatsID = getStatsID ();
      SKU = getSKU ();
      SerialNumber = getSerialNumber ();
      App = getApp ();
      Firmwares = new List<Artifact> ();
      Bundles = new List<Artifact> ();
    }

    [Serializable()]
    public sealed class Artifact
    {
      public string Name;

      public string Version;

      public Artifact (string name, string version)
      {
        Name = name;
        Version = version;
      }

      /// <summary>
      /// Stores version.ToString(), so passing a null Semver throws here.
      /// </summary>
      public Artifact (string name, Semver version)
        : this (name, version.ToString ())
      {
      }
    }

    protected virtual string getMACAddress ()
    {
      throw new NotImplementedException ("You must override the getMACAddress() method in your profiler.");
    }

    protected virtual string getFcbCrc()
    {
      return String.Empty;
    }

    protected virtual int getModel()
    {
      throw new NotImplementedException ("You must override the getModel() method in your profiler.");
    }

    protected virtual int getChassis ()
    {
      throw new NotImplementedException ("You must override the getChassis() method in your profiler.");
    }

    protected virtual Stats.ID getStatsID()
    {
      throw new NotImplementedException ("You must override the getStatsID() method in your profiler.");
    }

    protected virtual string getSKU ()
    {
      throw new NotImplementedException ("You must override the getSKU() method in your profiler.");
    }

    protected virtual string getSerialNumber()
    {
      throw new NotImplementedException ("You must override the getSerialNumber() method in your profiler.");
    }

    protected virtual Artifact getApp ()
    {
      throw new NotImplementedException ("You must override the getApp() method in your profiler.");
    }

    /// <summary>
    /// Appends without checking for an existing name, so repeated calls keep duplicates in call
    /// order.
    /// </summary>
    public void Bundle (string name, string version)
    {
      Bundles.Add (new Artifact (name, version));
    }

    public void Bundle (string name, Semver version)
    {
      Bundles.Add (new Artifact (name, version));
    }

    public void Firmware (string name, string version)
    {
      Firmwares.Add (new Artifact (name, version));
    }

    public void Firmware (string name, Semver version)
    {
      Firmwares.Add (new Artifact (name, version));
    }
  }
}
