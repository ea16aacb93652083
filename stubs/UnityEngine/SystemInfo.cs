// Stand-in for the engine's SystemInfo: a description of this machine, read from the runtime where it can be.
using System;

namespace UnityEngine
{
	public enum DeviceType
	{
		Unknown,
		Handheld,
		Console,
		Desktop
	}

	public enum OperatingSystemFamily
	{
		Other,
		MacOSX,
		Windows,
		Linux
	}

	public enum NPOTSupport
	{
		None,
		Restricted,
		Full
	}

	[Flags]
	public enum CopyTextureSupport
	{
		None = 0,
		Basic = 1
	}

	namespace Rendering
	{
		public enum GraphicsDeviceType
		{
			Null = 4
		}
	}

	public static class SystemInfo
	{
		/// <summary>
		/// Fixed at Handheld, while Unity reports the kind of device actually running.
		/// </summary>
		public static DeviceType deviceType { get { return DeviceType.Handheld; } }
		public static string deviceModel { get { return "Host"; } }
		public static string deviceUniqueIdentifier { get { return Environment.MachineName; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		/// <summary>
		/// Always Linux, whatever system the host runs, unlike Unity, which reports the running
		/// system's family.
		/// </summary>
		public static OperatingSystemFamily operatingSystemFamily { get { return OperatingSystemFamily.Linux; } }
		public static string processorType { get { return System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString(); } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static int processorFrequency { get { return 0; } }
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20); } }
		public static int graphicsDeviceID { get { return 0; } }
		public static string graphicsDeviceName { get { return "Null"; } }
		public static Rendering.GraphicsDeviceType graphicsDeviceType { get { return Rendering.GraphicsDeviceType.Null; } }
		public static string graphicsDeviceVendor { get { return string.Empty; } }
		public static int graphicsDeviceVendorID { get { return 0; } }
		public static string graphicsDeviceVersion { get { return string.Empty; } }
		public static int graphicsMemorySize { get { return 0; } }
		public static bool graphicsMultiThreaded { get { return false; } }
		public static int graphicsShaderLevel { get { return 0; } }
		public static CopyTextureSupport copyTextureSupport { get { return CopyTextureSupport.None; } }
		public static int maxTextureSize { get { return 0; } }
		public static NPOTSupport npotSupport { get { return NPOTSupport.None; } }
		/// <summary>
		/// This and every supports flag below are fixed false, while Unity reports what the device
		/// can do.
		/// </summary>
		public static bool usesReversedZBuffer { get { return false; } }
		public static bool supports2DArrayTextures { get { return false; } }
		public static bool supports3DTextures { get { return false; } }
		public static bool supportsAccelerometer { get { return false; } }
		public static bool supportsAudio { get { return false; } }
		public static bool supportsComputeShaders { get { return false; } }
		public static bool supportsCubemapArrayTextures { get { return false; } }
		public static bool supportsGyroscope { get { return false; } }
		public static bool supportsImageEffects { get { return false; } }
		public static bool supportsInstancing { get { return false; } }
		public static bool supportsLocationService { get { return false; } }
		public static bool supportsMotionVectors { get { return false; } }
		public static bool supportsRawShadowDepthSampling { get { return false; } }
		public static bool supportsRenderToCubemap { get { return false; } }
		public static bool supportsShadows { get { return false; } }
		public static bool supportsSparseTextures { get { return false; } }
		public static bool supportsVibration { get { return false; } }
	}
}
