/*
 * Reads the current Wi-Fi network name on Android by calling the wifi system service through
 * Unity's Java bridge, from the current activity down to its connection info.
 */
using UnityEngine;

public static class WifiHelper
{
  public static string GetWifiSSID ()
  {
    using( AndroidJavaObject unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity")) {
      using( AndroidJavaObject wifiObject = unity.Call<AndroidJavaObject>("getSystemService", "wifi")) {
        using( AndroidJavaObject connectionInfo = wifiObject.Call<AndroidJavaObject>("getConnectionInfo") ) {
          return connectionInfo.Call<string> ("getSSID");
        }
      }
    }
  }
}
