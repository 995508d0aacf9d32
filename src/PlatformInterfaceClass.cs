/*
 * Builds a device id on first use and keeps it in static state. The Android secure id is tried
 * first, then the first line of the wlan0 address file, and finally an id generated once and saved
 * in PlayerPrefs. Each failure is appended to Error instead of being thrown. DeviceId, Uid and
 * DeviceString each call Initialise on first access, and Uid puts the platform prefix in front of
 * the id.
 */
using UnityEngine;
using System.IO;

public static class PlatformInterfaceClass
{
    private static string _deviceId;
    private static string _error;
    private static string _platformPrefix = string.Empty;

    public static void Initialise()
    {
        _deviceId = GetDeviceUniqueIdentifier();
        _platformPrefix = "n";
    }

    public static bool Initialised
    {
        // True once Initialise has stored a non-null id.
        get { return _deviceId != null; }
    }

    public static string Error
    {
        get { return _error; }
    }

    
    static private string GetDeviceUniqueIdentifier()
    {
        string deviceId = null;

        // First attempt is to use the android id
        deviceId = GetAndroidId();

        // If that fails use the mac address
        if (string.IsNullOrEmpty(deviceId))
        {
            deviceId = GetMacAddress();
        }

        // If that fails create a GUID and save with playerprefs
        // use the first 22 characters only
        if (string.IsNullOrEmpty(deviceId) || deviceId == "00000000" /*ipodtouch*/)
        {
            // The generated id is saved under this key, so later runs reuse the same value instead
            // of making a new GUID.
            if (PlayerPrefs.HasKey("lastResortIdKey"))
            {
                deviceId = PlayerPrefs.GetString("lastResortIdKey");
            }
            else
            {
                deviceId = Base64.encodeByteArray(System.Guid.NewGuid().ToByteArray(), true);
                deviceId = deviceId.Substring(0, 22);
                PlayerPrefs.SetString("lastResortIdKey", deviceId);
                PlayerPrefs.Save();
            }
        }
        
        return deviceId;
    }

    static private string GetAndroidId()
    {
        try
        {
            using (AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (AndroidJavaObject activity = player.GetStatic<AndroidJavaObject>("currentActivity"))
            using (AndroidJavaClass secure = new AndroidJavaClass("android.provider.Settings$Secure"))
            {
                string androidId = secure.GetStatic<string>("ANDROID_ID");
                using (AndroidJavaObject contentResolver = activity.Call<AndroidJavaObject>("getContentResolver"))
                {
                    // Calls Settings.Secure.getString with the activity's content resolver and the
                    // ANDROID_ID name; each Java object is disposed by its using block.
                    return secure.CallStatic<string>("getString", contentResolver, androidId);
                }
            }
        }
        catch (System.Exception e)
        {
            // As with the mac address, the error is kept and the caller moves on to the next id
            // source.
            _error += "Error retrieving android id: " + e + "\n";
            return null;
        }
    }

    static private string GetMacAddress()
    {
        string address = null;
        try
        {
            // Only the first line of the file is read; a missing file or any read error ends in
            // the catch and returns null.
            StreamReader reader = new StreamReader("/sys/class/net/wlan0/address");
            address = reader.ReadLine();
            reader.Close();
        }
        catch (System.Exception e)
        {
            _error += "Error retrieving mac address: " + e + "\n";
            address = null;
        }
        return address;
    }

    public static string DeviceId
    {
        get
        {
            if (!Initialised)
            {
                Initialise();
            }
            return _deviceId;
        }
    }

    public static string Uid
    {
        get
        {
            if (!Initialised)
            {
                Initialise();
            }
            return _platformPrefix + _deviceId;
        }
    }

    public static string DeviceString
    {
        get
        {
            if (!Initialised)
            {
                Initialise();
            }
            // Obj must already exist, so DeviceDetailsClass.Make has to run before this is read.
            return DeviceDetailsClass.Obj.DeviceString + "|" + SystemInfo.operatingSystem;
        }
    }
}
