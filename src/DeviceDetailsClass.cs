/*
 * Works out once, at construction, where the client is running, which platform string and device
 * code apply, and the screen size, aspect ratio and scale factors that other code reads through
 * the properties. Make creates the single shared instance in Obj. The constructor first picks a
 * client location from Unity's Application and SystemInfo values. It then fills the size and
 * device fields for that location, and UpdateInternalSize derives an internal size that keeps the
 * default height. Resize later replaces the screen size and repeats that derivation, while
 * OutputDeviceInfo only logs hardware details.
 */
using UnityEngine;

public class DeviceDetailsClass
{
	/// <summary>
	/// Null until Make runs; callers reach the shared instance through it, so Make has to be called
	/// before any instance property is read.
	/// </summary>
	public static DeviceDetailsClass Obj;

	public const string FACEBOOK = "Facebook";
	public const string GAMECENTER = "GameCenter";

	public const string IOS = "iOS";
	public const string ANDROID = "Android";
	public const string AMAZON = "Amazon";

	public const string UNKNOWN = "unknown";
	public const string BIG_SCREEN = "BIG";
	public const string SMALL_SCREEN = "SMALL";

	public enum StageQuality
	{
		LOW,
		MEDIUM,
		HIGH,
		BEST,
	};

	/// <summary>
	/// Client location codes stored in _clientLocation and tested by the ClientLocation properties
	/// below.
	/// </summary>
	public const uint ON_UNKNOWN_UNAUTHORIZED = 0;
	public const uint ON_LOCAL_DEBUG = 1;
	public const uint ON_REMOTE_DEBUG = 2;
	public const uint ON_IOS_SIMULATOR_DEBUG = 3;
	public const uint ON_IOS_REMOTE_DEBUG = 4;
	public const uint ON_FACEBOOK = 5;
	public const uint ON_IOS_RELEASE = 6;
	public const uint ON_ANDROID_SIMULATOR_DEBUG = 7;
	public const uint ON_ANDROID_REMOTE_DEBUG = 8;
	public const uint ON_ANDROID_RELEASE = 9;
	public const uint ON_AMAZON_REMOTE_DEBUG = 10;
	public const uint ON_AMAZON_RELEASE = 11;
	public const uint ON_UNKNOWN_DESKTOP_SIMULATOR = 12;

	public const uint MASTER_WIDTH = 2728;
	public const uint MASTER_HEIGHT = 1536;

	/// <summary>
	/// Integer halves of the master size: 1364 and 768.
	/// </summary>
	public const uint HALF_MASTER_WIDTH = MASTER_WIDTH / 2;
	public const uint HALF_MASTER_HEIGHT = MASTER_HEIGHT / 2;

	public const uint DEVICE_UNKNOWN = 0;
	public const uint DEVICE_WEB = 1;
	public const uint DEVICE_IPHONE = 2;
	public const uint DEVICE_IPAD = 3;
	public const uint DEVICE_IPOD = 4;
	public const uint DEVICE_APPLE_WATCH = 5;
	public const uint DEVICE_IOS_UNKNOWN = 14;
	public const uint DEVICE_ANDROID = 15;
	public const uint DEVICE_DESKTOP = 16;
	public const uint DEVICE_AMAZON = 23;

	/// <summary>
	/// Values returned by ScreenOrientation.
	/// </summary>
	public const uint ORIENTATION_LANDSCAPE = 0;
	public const uint ORIENTATION_PORTRAIT = 1;

	

    /// <summary>
    /// Stays 0, which is ON_UNKNOWN_UNAUTHORIZED, when the constructor's mobile branch matches
    /// neither the iOS nor the Android test.
    /// </summary>
    private uint _clientLocation;
    private string _platform = UNKNOWN;
	/// <summary>
	/// Raised to 2 only on the iOS, Android and Amazon paths of the constructor; on every other
	/// path it stays 1.
	/// </summary>
	private int _contentScaleFactor = 1;

	private int _width;//!< Client device screen width in pixels
	private int _height; //!< Client device screen height in pixels

	/// <summary>
	/// The default sizes are fixed by Make, while the current internal sizes are rebuilt from the
	/// default height on every UpdateInternalSize.
	/// </summary>
	private int _defaultInternalWidth;
	private int _defaultInternalHeight;
	private int _internalWidth;
	private int _internalHeight;

	/// <summary>
	/// Screen height over internal height as a whole number, never below 1.
	/// </summary>
	private float _scaleFactor = 1;

	private uint _device;

	private float _defaultAspectRatio;
	private float _aspectRatio;

	/// <summary>
	/// Only changed through the MACAddress setter; nothing in this class fills it.
	/// </summary>
	private string _macAddress = string.Empty;
	
	private DeviceDetailsClass(int inDefaultInternalWidth, int inDefaultInternalHeight)
	{
		// Being true, this sends every editor run to ON_LOCAL_DEBUG, because isDebug is also
		// Application.isEditor; the mobile branches below are therefore reached only outside the
		// editor, where they pick the release codes.
		const bool IGNORE_DEVICE_FOR_TESTING = true;

		_defaultInternalWidth = inDefaultInternalWidth;
		_defaultInternalHeight = inDefaultInternalHeight;
		_internalWidth = inDefaultInternalWidth;
		_internalHeight = inDefaultInternalHeight;
		// The float cast keeps the fraction, e.g. 1364 by 768 gives about 1.776.
		_defaultAspectRatio = (float)_defaultInternalWidth / _defaultInternalHeight;
		bool isEditor = Application.isEditor;
		bool isDebug = Application.isEditor;
		bool isMobile = Application.isMobilePlatform;
        bool isOnFacebook = false;
        string osType = SystemInfo.operatingSystem;

		//Determine platform we're on - if we're on iOS or Android devices we should be using the mobile build otherwise we're
		//using the facebook web build.

		if (isOnFacebook)
		{
			_clientLocation = ON_FACEBOOK;
		}
		else if (isDebug && IGNORE_DEVICE_FOR_TESTING)
		{
			_clientLocation = ON_LOCAL_DEBUG;
		}
		else if (isMobile)
		{
			// iOS is recognised by a device name anywhere in the OS string or by a leading "iOS".
			if (osType.Contains("iPhone") || osType.Contains("iPad") || osType.Contains("iPod") || osType.StartsWith(IOS))
			{
				if (!isEditor)
					_clientLocation = ON_IOS_RELEASE;
				else if (IGNORE_DEVICE_FOR_TESTING)
					_clientLocation = ON_IOS_REMOTE_DEBUG;
				else
					_clientLocation = ON_UNKNOWN_UNAUTHORIZED;
			}
			else if (osType.Contains(ANDROID))
			{
				if (!isEditor)
					_clientLocation = ON_ANDROID_RELEASE;
				else if (IGNORE_DEVICE_FOR_TESTING)
					_clientLocation = ON_ANDROID_REMOTE_DEBUG;
				else
					_clientLocation = ON_UNKNOWN_UNAUTHORIZED;
			}
		}
		else
		{
			_clientLocation = ON_UNKNOWN_UNAUTHORIZED;
		}

		// Second stage: the location chosen above decides where the screen size comes from, and
		// sets the platform string, the device code and the scale.
		if (_clientLocation == ON_FACEBOOK)
		{
			_width = _defaultInternalWidth;
			_height = _defaultInternalHeight;
			_platform = FACEBOOK;
			_scaleFactor = 1.0f;
			_device = DEVICE_WEB;
		}
		else if ((_clientLocation == ON_LOCAL_DEBUG) || (_clientLocation == ON_REMOTE_DEBUG))
		{
			// Debug runs take the window size from Screen, while the device paths below use
			// Screen.currentResolution.
			_width = Screen.width;
			_height = Screen.height;
			_platform = FACEBOOK;
			// Integer division happens before the float assignment: a 1080-pixel screen over an
			// internal height of 768 gives 1, and 1536 over 768 gives 2. An internal height of 0
			// throws DivideByZeroException here.
			_scaleFactor = _height / _internalHeight;
			_device = DEVICE_WEB;
		}
		else if (_clientLocation == ON_IOS_SIMULATOR_DEBUG)
		{
			_width = Screen.width;
			_height = Screen.height;
			_platform = IOS;
			_scaleFactor = 1.0f;
			_device = DEVICE_DESKTOP;
		}
		else if (_clientLocation == ON_ANDROID_SIMULATOR_DEBUG)
		{
			_width = Screen.width;
			_height = Screen.height;
			_platform = ANDROID;
			_scaleFactor = 1.0f;
			_device = DEVICE_DESKTOP;
		}
		else if ((_clientLocation == ON_IOS_RELEASE) || (_clientLocation == ON_IOS_REMOTE_DEBUG))
		{
			_width = Screen.currentResolution.width;
			_height = Screen.currentResolution.height;
			_platform = IOS;
			_scaleFactor = _height / _internalHeight;

			int model = 0;
			int submodel = 0;
			string deviceString = SystemInfo.deviceModel;

			// Parses the model number from SystemInfo.deviceModel, e.g. "iPhone7,2" gives model 7,
			// and then uses it to choose a content scale of 1 or 2.
			_device = DeviceStringToIOSDevice(deviceString, out model, out submodel);
			_contentScaleFactor = CalculateContentScaleFactor(_device, model);
		}
		else if ((_clientLocation == ON_ANDROID_RELEASE) || (_clientLocation == ON_ANDROID_REMOTE_DEBUG))
		{
			_width = Screen.currentResolution.width;
			_height = Screen.currentResolution.height;
			_scaleFactor = _height / _internalHeight;
			_platform = ANDROID;
			_device = DEVICE_ANDROID;

			// Android doubles the content scale from a 1440-pixel height upward, whatever the
			// internal size is.
			if (_height >= 1440)
				_contentScaleFactor = 2;
		}
		else if ((_clientLocation == ON_AMAZON_RELEASE) || (_clientLocation == ON_AMAZON_REMOTE_DEBUG))
		{
			_width = Screen.currentResolution.width;
			_height = Screen.currentResolution.height;
			_scaleFactor = _height / _internalHeight;
			_platform = AMAZON;
			_device = DEVICE_AMAZON;

			// Amazon compares against the default internal height instead: with a default of 768,
			// only heights above 1536 get 2.
			if (_height > _defaultInternalHeight * 2)
				_contentScaleFactor = 2;
		}
		else
		{
			_platform = UNKNOWN;
			_device = DEVICE_UNKNOWN;
		}

		if (_scaleFactor < 1.0f)
		{
			_scaleFactor = 1.0f;
		}

		_aspectRatio = (float)_width / _height;

		// Must run after _aspectRatio is set, because the internal width is derived from it. It
		// also recomputes _scaleFactor from the screen height, which replaces whatever the
		// branches above chose.
		UpdateInternalSize();
	}

	public static void Make(int inDefaultInternalWidth, int inDefaultInternalHeight)
	{
		// Only the first call builds the instance; later calls are ignored, even when they pass
		// other sizes.
		if (Obj != null)
            return;
		Obj = new DeviceDetailsClass(inDefaultInternalWidth, inDefaultInternalHeight);
	}

	public void Resize(int inWidth, int inHeight)
	{
        // Only the screen size changes here; the default sizes, platform and device stay as set at
        // construction, and the orientation properties follow the new width and height.
        _width = inWidth;
        _height = inHeight;
        _aspectRatio = (float)_width / _height;
        UpdateInternalSize();
    }

	private void UpdateInternalSize()
	{
		// Holds the internal height at the default and lets the width follow the screen's shape.
		UpdateInternalSizeMaintainHeight();
	}

	private void UpdateInternalSizeMaintainHeight()
	{
		float height = DefaultInternalHeight;
		// With a 768 default height on a 1920x1080 screen this gives (int)(768 × 1.7778) = 1365,
		// truncated rather than rounded.
		_internalWidth = (int)(height * AspectRatio);
		_internalHeight = (int)height;

		// Recomputed with the same integer division and clamp to 1 as the constructor.
		_scaleFactor = _height / _internalHeight;
		if (_scaleFactor < 1.0f)
		{
			_scaleFactor = 1.0f;
		}
    }

	public bool IsTouch()
	{
		// Decided by the platform string, so the iOS and Android simulator paths count as touch
		// and the Amazon path does not.
		return (Platform == IOS) || (Platform == ANDROID);
	}

	public int DefaultInternalWidth
	{
		get { return _defaultInternalWidth; }
	}

	public int DefaultInternalHeight
	{
		get { return _defaultInternalHeight; }
	}

	public int DefaultInternalWidthOrientated
	{
		// In portrait the default width and height are swapped, e.g. 1364x768 reads as 768 wide
		// and 1364 high.
		get { return (ScreenOrientation == ORIENTATION_LANDSCAPE) ? DefaultInternalWidth : DefaultInternalHeight; }
	}

	public int DefaultInternalHeightOrientated
	{
		get { return (ScreenOrientation == ORIENTATION_LANDSCAPE) ? DefaultInternalHeight : DefaultInternalWidth; }
	}

	public int InternalWidth
	{
		get { return _internalWidth; }
	}

	public int InternalHeight
	{
		get { return _internalHeight; }
	}

	public int Width
	{
		get { return _width; }
	}

	public int Height
	{
		get { return _height; }
	}

	public Vector2 ScreenSizeInWorldUnits
	{
		get
		{
			// Converts the top-right screen pixel, at z 0, to world space and subtracts the main
			// camera's position, which gives that corner's offset from the camera; Camera.main
			// must exist.
			Vector2 screenSize = Vector2.zero;
			screenSize.x = _width;
			screenSize.y = _height;
			screenSize = Camera.main.ScreenToWorldPoint(screenSize);
			Vector2 cameraPosition = Camera.main.transform.position;
			screenSize.x -= cameraPosition.x;
			screenSize.y -= cameraPosition.y;
			return screenSize;
		}
	}

	public string Platform
	{
		get { return _platform; }
	}

	public int ContentScaleFactor
	{
		get { return _contentScaleFactor; }
	}

	public string ContentScaleFactorAsString
	{
		// Gives e.g. "2x" for a content scale of 2.
		get { return ContentScaleFactor + "x"; }
	}

	public float ScaleFactor
	{
		get { return _scaleFactor; }
	}

	public uint ScreenOrientation
	{
		// A square screen counts as portrait, because only a strictly greater width is landscape.
		get { return (Width > Height) ? ORIENTATION_LANDSCAPE : ORIENTATION_PORTRAIT; }
	}

	public float DefaultAspectRatio
	{
		get { return _defaultAspectRatio; }
	}

	public float AspectRatio
	{
		get { return _aspectRatio; }
	}

	public uint ClientLocation
	{
		get { return _clientLocation; }
	}

	public bool ClientLocationOnFacebook
	{
		get { return (_clientLocation == ON_FACEBOOK); }
	}

	public bool ClientLocationOnIOS
	{
		// Counts only the iOS remote-debug and release codes; the iOS simulator code is not
		// included.
		get { return _clientLocation == ON_IOS_REMOTE_DEBUG || _clientLocation == ON_IOS_RELEASE; }
	}

	public bool ClientLocationOnAndroid
	{
		get { return _clientLocation == ON_ANDROID_REMOTE_DEBUG || _clientLocation == ON_ANDROID_RELEASE; }
	}

	public bool ClientLocationOnMobile
	{
		get { return ClientLocationOnIOS || ClientLocationOnAndroid; }
	}

	public bool InReleaseMode
	{
		// Release means Facebook, iOS release or Android release; the Amazon release code is not
		// counted.
		get { return (ClientLocationOnFacebook || (_clientLocation == ON_IOS_RELEASE) || (_clientLocation == ON_ANDROID_RELEASE)); }
	}

	public string MACAddress
	{
		get { return _macAddress; }
		set { _macAddress = value; }
	}

	public string DeviceString
	{
		get
		{
			return SystemInfo.deviceModel;
		}
	}

	public static bool IsDebug()
	{
		// The same test the constructor uses for isDebug, available without an instance.
		return Application.isEditor;
	}

	static private uint DeviceStringToIOSDevice(string devStr, out int model, out int submodel)
	{
		// Strings with no matching prefix keep DEVICE_IOS_UNKNOWN and the "0" model, so they parse
		// to model 0 and submodel 0.
		uint devEnum = DEVICE_IOS_UNKNOWN;
		string modelString = "0";

		if (devStr.StartsWith("iPhone"))
		{
			devEnum = DEVICE_IPHONE;
			modelString = devStr.Substring("iPhone".Length);
		}
		else if (devStr.StartsWith("iPod"))
		{
			devEnum = DEVICE_IPOD;
			modelString = devStr.Substring("iPod".Length);
		}
		else if (devStr.StartsWith("iPad"))
		{
			devEnum = DEVICE_IPAD;
			modelString = devStr.Substring("iPad".Length);
		}
		else if (devStr.StartsWith("Watch"))
		{
			devEnum = DEVICE_APPLE_WATCH;
			modelString = devStr.Substring("Watch".Length);
		}
		

		// The text after the prefix is "major,minor": "iPad4,1" gives model 4 and submodel 1, and
		// a missing comma gives submodel 0. If that text is empty or not numeric, as with "iPhone"
		// alone, int.Parse throws FormatException out to the caller.
		string[] modelParts = modelString.Split(',');

		model = int.Parse(modelParts[0]);
		submodel = modelParts.Length > 1 ? int.Parse(modelParts[1]) : 0;

		return devEnum;
	}

	static private int CalculateContentScaleFactor(uint device, int deviceModel)
	{
		// Worked case: iPhone model 4 gives 1 and model 5 gives 2, while DEVICE_IOS_UNKNOWN always
		// gets 2.
		int contentScaleFactor = 2;
		// by default assume all retina devices use a content scale factor of 2

		if (device == DEVICE_IPHONE && deviceModel <= 4)
		{
			// iPhone non-retina content scale factor = 1
			contentScaleFactor = 1;
		}
		else if (device == DEVICE_IPOD && deviceModel <= 5)
		{
			// iPod non-retina is scale factor of 1
			contentScaleFactor = 1;
		}
		else if (device == DEVICE_IPAD && deviceModel <= 2)
		{
			// iPad non-retina is scale factor of 1
			contentScaleFactor = 1;
		}
		else if (device == DEVICE_APPLE_WATCH)
		{
			// Apple watch is a special mention
			contentScaleFactor = 1;
		}
	
		return contentScaleFactor;
	}

	public static void OutputDeviceInfo()
	{
		const string NEW_LINE = "\n";
		const string NEW_COLUMN = ", ";

		string outputStr;

		// Each entry ends in ", " and the next one starts with "\n", so every field lands on its
		// own line with a trailing comma.
		outputStr = "deviceModel:                    " + SystemInfo.deviceModel + NEW_COLUMN +
			"\ndeviceName:                     " + SystemInfo.deviceName + NEW_COLUMN +
			"\ndeviceType:                     " + SystemInfo.deviceType + NEW_COLUMN +
			"\ngraphicsDeviceID:               " + SystemInfo.graphicsDeviceID + NEW_COLUMN +
			"\ngraphicsDeviceName:             " + SystemInfo.graphicsDeviceName + NEW_COLUMN +
			"\ngraphicsDeviceType:             " + SystemInfo.graphicsDeviceType + NEW_COLUMN +
			"\ngraphicsDeviceVendor:           " + SystemInfo.graphicsDeviceVendor + NEW_COLUMN +
			"\ngraphicsDeviceVendorID:         " + SystemInfo.graphicsDeviceVendorID + NEW_COLUMN +
			"\ngraphicsDeviceVersion:          " + SystemInfo.graphicsDeviceVersion + NEW_COLUMN +
			"\ngraphicsMemorySize:             " + SystemInfo.graphicsMemorySize + NEW_COLUMN +
			"\ngraphicsMultiThreaded:          " + SystemInfo.graphicsMultiThreaded + NEW_COLUMN +
			"\ngraphicsShaderLevel:            " + SystemInfo.graphicsShaderLevel + NEW_COLUMN +
			"\nmaxTextureSize:                 " + SystemInfo.maxTextureSize + NEW_COLUMN +
			"\nnpotSupport:                    " + SystemInfo.npotSupport + NEW_COLUMN +
			"\noperatingSystem:                " + SystemInfo.operatingSystem + NEW_COLUMN +
			"\nprocessorCount:                 " + SystemInfo.processorCount + NEW_COLUMN +
			"\nprocessorFrequency:             " + SystemInfo.processorFrequency + NEW_COLUMN +
			"\nprocessorType:                  " + SystemInfo.processorType + NEW_COLUMN + NEW_LINE;
		// The output is split across three Debug.Log calls: system details, then feature support
		// flags, then texture formats with the screen values.
		Debug.Log(outputStr);

		outputStr =
			"supportedRenderTargetCount:     " + SystemInfo.supportedRenderTargetCount + NEW_COLUMN +
			"\nsupports3DTextures:             " + SystemInfo.supports3DTextures + NEW_COLUMN +
			"\nsupportsAccelerometer:          " + SystemInfo.supportsAccelerometer + NEW_COLUMN +
			"\nsupportsAudio:                  " + SystemInfo.supportsAudio + NEW_COLUMN +
			"\nsupportsComputeShaders:         " + SystemInfo.supportsComputeShaders + NEW_COLUMN +
			"\nsupportsGyroscope:              " + SystemInfo.supportsGyroscope + NEW_COLUMN +
			"\nsupportsImageEffects:           " + SystemInfo.supportsImageEffects + NEW_COLUMN +
			"\nsupportsInstancing:             " + SystemInfo.supportsInstancing + NEW_COLUMN +
			"\nsupportsLocationService:        " + SystemInfo.supportsLocationService + NEW_COLUMN +
			"\nsupportsRawShadowDepthSampling: " + SystemInfo.supportsRawShadowDepthSampling + NEW_COLUMN +
			"\nsupportsRenderToCubemap:        " + SystemInfo.supportsRenderToCubemap + NEW_COLUMN +
			"\nsupportsShadows:                " + SystemInfo.supportsShadows + NEW_COLUMN +
			"\nsupportsSparseTextures:         " + SystemInfo.supportsSparseTextures + NEW_COLUMN +
			"\nsupportsVibration:              " + SystemInfo.supportsVibration + NEW_COLUMN +
			"\nsystemMemorySize:               " + SystemInfo.systemMemorySize + NEW_COLUMN + NEW_LINE;
		Debug.Log(outputStr);

		TextureFormat[] textureFormats =
		{
			TextureFormat.Alpha8,
			TextureFormat.ARGB32,
			TextureFormat.ARGB4444,
			TextureFormat.ASTC_RGBA_10x10,
			TextureFormat.ASTC_RGBA_12x12,
			TextureFormat.ASTC_RGBA_4x4,
			TextureFormat.ASTC_RGBA_5x5,
			TextureFormat.ASTC_RGBA_6x6,
			TextureFormat.ASTC_RGBA_8x8,
			TextureFormat.ASTC_RGB_10x10,
			TextureFormat.ASTC_RGB_12x12,
			TextureFormat.ASTC_RGB_4x4,
			TextureFormat.ASTC_RGB_5x5,
			TextureFormat.ASTC_RGB_6x6,
			TextureFormat.ASTC_RGB_8x8,
			TextureFormat.ATC_RGB4,
			TextureFormat.ATC_RGBA8,
			TextureFormat.BGRA32,
			TextureFormat.DXT1,
			TextureFormat.DXT1Crunched,
			TextureFormat.DXT5,
			TextureFormat.DXT5Crunched,
			TextureFormat.EAC_R,
			TextureFormat.EAC_RG,
			TextureFormat.EAC_RG_SIGNED,
			TextureFormat.EAC_R_SIGNED,
			TextureFormat.ETC2_RGB,
			TextureFormat.ETC2_RGBA1,
			TextureFormat.ETC2_RGBA8,
			TextureFormat.ETC_RGB4,
			TextureFormat.ETC_RGB4_3DS,
			TextureFormat.ETC_RGBA8_3DS,
			TextureFormat.PVRTC_RGB2,
			TextureFormat.PVRTC_RGB4,
			TextureFormat.PVRTC_RGBA2,
			TextureFormat.PVRTC_RGBA4,
			TextureFormat.R16,
			TextureFormat.RFloat,
			TextureFormat.RGB24,
			TextureFormat.RGB565,
			TextureFormat.RGBA32,
			TextureFormat.RGBA4444,
			TextureFormat.RGBAFloat,
			TextureFormat.RGBAHalf,
			TextureFormat.RGFloat,
			TextureFormat.RGHalf,
			TextureFormat.RHalf,
			TextureFormat.YUY2,
		};

		outputStr = "supportedTextureFormats:        ";

		// Lists only the formats that SupportsTextureFormat accepts, each followed by ", ".
		foreach (TextureFormat format in textureFormats)
		{
			if (SystemInfo.SupportsTextureFormat(format))
			{
				outputStr += format + NEW_COLUMN;
			}
		}
		outputStr += NEW_LINE;

		// Reads Screen directly rather than the sizes stored in Obj, so this method does not
		// depend on Make having run.
		outputStr += "dpi:                            " + Screen.dpi + NEW_COLUMN +
			"\nScreen width x height:          " + Screen.width + "x" + Screen.height + NEW_COLUMN + NEW_LINE;

		Debug.Log(outputStr);
	}
}
