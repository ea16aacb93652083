using System;
using UnityEngine;
using Sytavan.Platform.Warehouse.Spidey;

namespace Sytavan.Platform.Warehouse
{
  /// <summary>
  /// All fields are read from UnityEngine by field initializers when a Profile is built. None are
  /// refreshed afterwards, so the snapshot reflects construction time.
  /// </summary>
  [Serializable()]
  public class Profile : BaseEvent
  {
    /// <summary>
    /// All the product profile information you need
    /// </summary>
    public Profiler Product;

    /// <summary>
    /// Application.systemLanguage
    /// </summary>
    public string Language = Application.systemLanguage.ToString ();

    /// <summary>
    /// SystemInfo.deviceType
    /// </summary>
    public string DeviceType = SystemInfo.deviceType.ToString ();

    /// <summary>
    /// SystemInfo.graphicsDeviceID
    /// </summary>
    public int GraphicsDeviceID = SystemInfo.graphicsDeviceID;

    /// <summary>
    /// SystemInfo.graphicsDeviceName
    /// </summary>
    public string GraphicsDeviceName = SystemInfo.graphicsDeviceName;

    /// <summary>
    /// SystemInfo.graphicsDeviceType
    /// </summary>
    public string GraphicsDeviceType = SystemInfo.graphicsDeviceType.ToString ();

    /// <summary>
    /// SystemInfo.graphicsDeviceVendor
    /// </summary>
    public string GraphicsDeviceVendor = SystemInfo.graphicsDeviceVendor;

    /// <summary>
    /// SystemInfo.graphicsDeviceVendorID
    /// </summary>
    public int GraphicsDeviceVendorID = SystemInfo.graphicsDeviceVendorID;

    /// <summary>
    /// SystemInfo.graphicsDeviceVersion
    /// </summary>
    public string GraphicsDeviceVersion = SystemInfo.graphicsDeviceVersion;

    /// <summary>
    /// SystemInfo.graphicsMemorySize
    /// </summary>
    public int GraphicsMemorySize = SystemInfo.graphicsMemorySize;

    /// <summary>
    /// SystemInfo.graphicsMultiThreaded
    /// </summary>
    public bool GraphicsMultiThreaded = SystemInfo.graphicsMultiThreaded;

    /// <summary>
    /// SystemInfo.graphicsShaderLevel
    /// </summary>
    public int GraphicsShaderLevel = SystemInfo.graphicsShaderLevel;

    /// <summary>
    /// SystemInfo.operatingSystemFamily
    /// </summary>
    public string OperatingSystemFamily = SystemInfo.operatingSystemFamily.ToString();

    /// <summary>
    /// SystemInfo.operatingSystem
    /// </summary>
    public string OperatingSystem = SystemInfo.operatingSystem;

    /// <summary>
    /// SystemInfo.deviceModel
    /// </summary>
    public string DeviceModel = SystemInfo.deviceModel;

    /// <summary>
    /// SystemInfo.processorType
    /// </summary>
    public string ProcessorType = SystemInfo.processorType;

    /// <summary>
    /// SystemInfo.processorCount
    /// </summary>
    public int ProcessorCount = SystemInfo.processorCount;

    /// <summary>
    /// SystemInfo.processorFrequency
    /// </summary>
    public int ProcessorFrequency = SystemInfo.processorFrequency;

    /// <summary>
    /// SystemInfo.systemMemorySize
    /// </summary>
    public int Memory = SystemInfo.systemMemorySize;

    /// <summary>
    /// SystemInfo.copyTextureSupport
    /// </summary>
    public string CopyTextureSupport = SystemInfo.copyTextureSupport.ToString ();

    /// <summary>
    /// SystemInfo.maxTextureSize
    /// </summary>
    public int MaxTextureSize = SystemInfo.maxTextureSize;

    /// <summary>
    /// SystemInfo.npotSupport
    /// </summary>
    public string NPOTSupport = SystemInfo.npotSupport.ToString ();

    /// <summary>
    /// SystemInfo.supports2DArrayTextures
    /// </summary>
    public bool Supports2DArrayTextures = SystemInfo.supports2DArrayTextures;

    /// <summary>
    /// SystemInfo.supports3DTextures
    /// </summary>
    public bool Supports3DTextures = SystemInfo.supports3DTextures;

    /// <summary>
    /// SystemInfo.supportsAccelerometer
    /// </summary>
    public bool SupportsAccelerometer = SystemInfo.supportsAccelerometer;

    /// <summary>
    /// SystemInfo.supportsAudio
    /// </summary>
    public bool SupportsAudio = SystemInfo.supportsAudio;

    /// <summary>
    /// SystemInfo.supportsComputeShaders
    /// </summary>
    public bool SupportsComputeShaders = SystemInfo.supportsComputeShaders;

    /// <summary>
    /// SystemInfo.supportsCubemapArrayTextures
    /// </summary>
    public bool SupportsCubemapArrayTextures = SystemInfo.supportsCubemapArrayTextures;

    /// <summary>
    /// SystemInfo.supportsGyroscope
    /// </summary>
    public bool SupportsGyroscope = SystemInfo.supportsGyroscope;

    /// <summary>
    /// SystemInfo.supportsImageEffects
    /// </summary>
    public bool SupportsImageEffects = SystemInfo.supportsImageEffects;

    /// <summary>
    /// SystemInfo.supportsInstancing
    /// </summary>
    public bool SupportsInstancing = SystemInfo.supportsInstancing;

    /// <summary>
    /// SystemInfo.supportsLocationService
    /// </summary>
    public bool SupportsLocationService = SystemInfo.supportsLocationService;

    /// <summary>
    /// SystemInfo.supportsMotionVectors
    /// </summary>
    public bool SupportsMotionVectors = SystemInfo.supportsMotionVectors;

    /// <summary>
    /// SystemInfo.supportsRawShadowDepthSampling
    /// </summary>
    public bool SupportsRawShadowDepthSampling = SystemInfo.supportsRawShadowDepthSampling;

    /// <summary>
    /// SystemInfo.supportsRenderToCubemap
    /// </summary>
    public bool SupportsRenderToCubemap = SystemInfo.supportsRenderToCubemap;

    /// <summary>
    /// SystemInfo.supportsShadows
    /// </summary>
    public bool SupportsShadows = SystemInfo.supportsShadows;

    /// <summary>
    /// SystemInfo.supportsSparseTextures
    /// </summary>
    public bool SupportsSparseTextures = SystemInfo.supportsSparseTextures;

    /// <summary>
    /// SystemInfo.supportsVibration
    /// </summary>
    public bool SupportsVibration = SystemInfo.supportsVibration;

    /// <summary>
    /// Application.bundleIdentifier
    /// </summary>
    public string AppBundleID = Application.bundleIdentifier;

    /// <summary>
    /// SystemInfo.usesReversedZBuffer
    /// </summary>
    public bool UsesReversedZBuffer = SystemInfo.usesReversedZBuffer;

    /// <summary>
    /// Application.unityVersion
    /// </summary>
    public string UnityVersion = Application.unityVersion;

    /// <summary>
    /// Application.version
    /// </summary>
    public string Version = Application.version;

    /// <summary>
    /// The company, installer and install mode come from Application and are fixed once the Profile
    /// is built.
    /// </summary>
    public string Company = Application.companyName;

    /// <summary>
    /// Genuine only carries meaning when GenuineAvailable is true, so both are recorded together.
    /// </summary>
    public bool Genuine = Application.genuine;

    public bool GenuineAvailable = Application.genuineCheckAvailable;

    public string InstallerName = Application.installerName;

    public string InstallMode = Application.installMode.ToString ();

    /// <summary>
    /// Reachability is captured only at construction; later connectivity changes do not update this
    /// value.
    /// </summary>
    public string Internet = Application.internetReachability.ToString ();

    public bool InEditor = Application.isEditor;

    /// <summary>
    /// Enums are stored as their name text, like the other ToString() fields, so the serialized
    /// value reads e.g. "Android" rather than a number.
    /// </summary>
    public string Platform = Application.platform.ToString ();

    /// <summary>
    /// The Profiler is held by reference, so Bundle and Firmware calls made on it later still show
    /// up in Product.
    /// </summary>
    public Profile (Profiler profiler)
    {
      Product = profiler;
    }
  }
}
