using UnityEngine;

namespace IO.Utils
{
    public static class PersistentDataPathUtility
    {
        /// <summary>
        /// Gets the path to the persistent data directory for all
        /// platforms.
        /// </summary>
        /// <returns>The path to the persistent data directory
        /// </returns>
        public static string PersistentDataPath
        {
            get
            {
                // On Android this returns the external storage root, not
                // Application.persistentDataPath, so callers get a shared location rather than the
                // app's private folder.
                if (IsAndroid())
                {
                    return GetPathFromAndroid();
                }
                else
                {
                    return Application.persistentDataPath;
                }
            }
        }

        /// <summary>
        /// Gets the path to the android external storage directory.
        /// </summary>
        /// <returns>A string containing the path to the android
        /// external storage, also known as /sdcard.</returns>
        private static string GetPathFromAndroid()
        {
            string path;
            // The using blocks dispose both Java handles, so the JNI references are released once
            // the path is read.
            using (AndroidJavaClass environment =
                new AndroidJavaClass("android.os.Environment"))
            {
                using (
                    AndroidJavaObject externalStorageDirectory =
                        environment.CallStatic<AndroidJavaObject>(
                            "getExternalStorageDirectory"))
                {
                    path = externalStorageDirectory.Call<string>("getPath");
                }
            }
            return path;
        }
        private static bool IsAndroid()
        {
            return Application.platform == RuntimePlatform.Android;
        }
    }
}
