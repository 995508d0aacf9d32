// Stands in for the Unity engine: facts about the device, here a headless Android phone with no graphics device.
using UnityEngine.Rendering;

namespace UnityEngine
{
	/// <summary>
	/// Every property but processorCount, processorType and systemMemorySize gives a fixed value,
	/// unlike Unity, which reads each from the device.
	/// </summary>
	public static class SystemInfo
	{
		public static string operatingSystem
		{
			get { return "Android OS 8.0.0 / API-26 (stand-in)"; }
		}

		public static string deviceModel
		{
			get { return "StandIn Phone"; }
		}

		public static string deviceName
		{
			get { return "<unknown>"; }
		}

		public static DeviceType deviceType
		{
			get { return DeviceType.Handheld; }
		}

		public static int graphicsDeviceID
		{
			get { return 0; }
		}

		public static string graphicsDeviceName
		{
			get { return "Null Device"; }
		}

		public static GraphicsDeviceType graphicsDeviceType
		{
			get { return GraphicsDeviceType.Null; }
		}

		public static string graphicsDeviceVendor
		{
			get { return string.Empty; }
		}

		public static int graphicsDeviceVendorID
		{
			get { return 0; }
		}

		public static string graphicsDeviceVersion
		{
			get { return "NULL 1.0 [1.0]"; }
		}

		public static int graphicsMemorySize
		{
			get { return 0; }
		}

		public static bool graphicsMultiThreaded
		{
			get { return false; }
		}

		public static int graphicsShaderLevel
		{
			get { return 0; }
		}

		public static int maxTextureSize
		{
			get { return 4096; }
		}

		public static NPOTSupport npotSupport
		{
			get { return NPOTSupport.Full; }
		}

		public static int processorCount
		{
			get { return System.Environment.ProcessorCount; }
		}

		public static int processorFrequency
		{
			get { return 0; }
		}

		public static string processorType
		{
			// Gives the architecture name, such as X64 or Arm64, where Unity gives the processor's
			// name.
			get { return System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString(); }
		}

		public static int supportedRenderTargetCount
		{
			get { return 0; }
		}

		public static bool supports3DTextures
		{
			get { return false; }
		}

		public static bool supportsAccelerometer
		{
			get { return false; }
		}

		public static bool supportsAudio
		{
			get { return false; }
		}

		public static bool supportsComputeShaders
		{
			get { return false; }
		}

		public static bool supportsGyroscope
		{
			get { return false; }
		}

		public static bool supportsImageEffects
		{
			get { return false; }
		}

		public static bool supportsInstancing
		{
			get { return false; }
		}

		public static bool supportsLocationService
		{
			get { return false; }
		}

		public static bool supportsRawShadowDepthSampling
		{
			get { return false; }
		}

		public static bool supportsRenderToCubemap
		{
			get { return false; }
		}

		public static bool supportsShadows
		{
			get { return false; }
		}

		public static bool supportsSparseTextures
		{
			get { return false; }
		}

		public static bool supportsVibration
		{
			get { return false; }
		}

		/// <summary>
		/// In megabytes, as in Unity.
		/// </summary>
		public static int systemMemorySize
		{
			// Counts the memory available to the .NET runtime, which a process limit can lower,
			// rather than the device RAM Unity reports.
			get { return (int)(System.GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
		}

		/// <summary>
		/// No graphics device renders here, so no texture format is supported.
		/// </summary>
		public static bool SupportsTextureFormat(TextureFormat inFormat)
		{
			return false;
		}
	}
}
