using System;
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Sytavan.Bridge {
	public static class MarshalHelper {
		
		public static byte[] MarshalBytes(IntPtr source, int length) {
			byte[] managedBytes = new byte[length];
			Marshal.Copy(source,managedBytes,0,length);
			return managedBytes;
		}
		
		public static string MarshalUTF8String(IntPtr source, int length) {
			return System.Text.Encoding.UTF8.GetString(MarshalBytes(source, length));
		}
	}

	public static class NativeBridge {
		public enum LogSystemType {
			Core = 0,
			Sistr = 1,
			Con = 2,
			Btle = 3,
			Spb = 4,
			Init = 5,
			All = 6
		}

		public enum LogSystemLevel {
			Off = 0,
			Err = 1,
			Msg = 2,
			Vrb = 3
		}

		/// <summary>
		/// True if Initialize() has been called.
		/// </summary>
        private static bool _initialized = false;
		private const string DllName = "Core";
		private static UnityEventQueue _eventQueue;

		/// <summary>
		/// Initialize the native bridge, must be called before any other interaction with the Sytavan SDK can occur
		/// </summary>
		public static void Init() {

            if (_initialized)
                return;

            _initialized = true;
			SCB_SDKInit();
            _eventQueue = UnityEventQueue.Instance;
            _eventQueue.AppExiting += EventQueue_AppExiting;


			SCB_registerReceivedSistrCallback (SistrReceivedCallback);

#if UNITY_ANDROID
			using (AndroidJavaClass unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			using (AndroidJavaObject activityObj = unityClass.GetStatic<AndroidJavaObject>("currentActivity"))
			using (AndroidJavaClass coreClass = new AndroidJavaClass("com.sytavan.core.Core"))
			{
				coreClass.CallStatic("prepareCore", activityObj);
			}
#endif
        } // Init()

		/// <summary>
		/// Cleanup anything that needs to be cleaned up in the native bridge layer.  Should be called during application shutdown 
		/// </summary>
		public static void Final() {
            if (!_initialized)
                return;
            
            SCB_unregisterReceivedSistrCallback(SistrReceivedCallback);
            _eventQueue.AppExiting -= EventQueue_AppExiting;     
			SCB_SDKFinal();
            _initialized = false;
        }// Final()

		/// <summary>
		/// Sends a "sistr" - a string of sytavan instructions - to a toy. 
		/// </summary>
		/// <param name="sistr">The sistr string to be sent</param>
		/// <returns>0 if it succeeds, or a negative error code for the type of failure</returns>
		public static int SendSistr(string sistr) {
			string outData;
            return SendSistr(IntPtr.Zero, sistr, out outData);
		}
		
		/// <summary>
		/// Sends a "sistr" - a string of sytavan instructions - to a toy. 
		/// </summary>
		/// <param name="sistr">The sistr string to be sent</param>
		/// <param name="outData">Diagnostic data returned from the process</param>
		/// <returns>0 if it succeeds, or a negative error code for the type of failure</returns>
		public static int SendSistr(string sistr, out string outData) {
            return SendSistr(IntPtr.Zero, sistr, out outData);
		}

        public static int SendSistr(IntPtr sistrObject, string sistr)
        {
            string outData;
            return SendSistr(sistrObject, sistr, out outData);
        }

        public static int SendSistr(IntPtr sistrObject, string sistr, out string outData)
        {
            outData = null;
            if (_initialized)
            {
                Debug.DLog.LowLevel("Sending sistr: " + sistr);
                IntPtr outDataPtr;
                int outDataLength;
                int result = SCB_sendSistr(sistrObject, sistr, out outDataPtr, out outDataLength);
                if (outDataLength > 0)
                {
                    outData = MarshalHelper.MarshalUTF8String(outDataPtr, outDataLength);
                    SCB_freeOutData(outDataPtr);
                }
                return result;
            }
            else return -1;
        }
		
		/// <summary>
		/// No longer sets any log level; only logs a notice. Use SetLogs(bool enabled) instead.
		/// </summary>
		public static void SetLogLevel(LogSystemType systemType, LogSystemLevel systemLevel) {
            Debug.DLog.LowLevel("removed... use SetLogs(bool enabled)");
		}

        /// <summary>
        /// Turns on or off native logging.
        /// </summary>
        public static void SetLogs(bool enabled)
        {
            var dict = new Dictionary<string, string>
            {
                {enabled ? "enable" : "disable", "1"}
            };
            var sistr = SistrFactory.MakeSistr('b', "setlogs",  dict);
            SendSistr(IntPtr.Zero, sistr);
        }
		
		/// <summary>
		/// Create a native toy reference counted pointer.  This object can be sent to the SendSistr messages. 
		/// </summary>
		/// <param name="outToy">An opaque pointer that should not be accessed or modified.</param>
		/// <returns>0 if successful. -1 if there are invalid parameters or - 2 if there is no memory left.</returns>
		public static int CreateNativeToy(out IntPtr outToy) {
			return SCB_createToy(out outToy);
		}
		
		/// <summary>
		/// Destroy the native toy reference counted pointer, decrement the ref count by one and delete the toy if it goes to 0
		/// </summary>
		/// <param name="nativeToy">The nativeToy to destroy</param>
		public static void DestroyNativeToy(IntPtr nativeToy) {
			SCB_destroyToy(nativeToy);
		}

        public static string NameFromDiscoveryString(string ds)
        {
            string outString;
            var dict = new Dictionary<string, string>
            {
                {"ds", ds}
            };
            var sistr = SistrFactory.MakeSistr('b', "getnameds", dict);
            var result = SendSistr(IntPtr.Zero, sistr, out outString);

            if (result < 0)
            {
                return null;
            } else {
                return outString;
            }    
        }

        public static sbyte RssiFromDiscoveryString(string ds)
        {
            string outString = "0";

			if (!Application.isEditor && Application.platform == RuntimePlatform.Android)
			{
				string[] split = ds.Split('/');
				if (outString.Length > 0)
					outString = split[split.Length - 1];
			}
			else
			{
                var dict = new Dictionary<string, string>
                {
                    {"ds", ds}
                };
                var sistr = SistrFactory.MakeSistr('b', "getrssids", dict);
                var result = SendSistr(IntPtr.Zero, sistr, out outString);

                if (result < 0)
				{
					return -128;
				}
			}

            return sbyte.Parse(outString);
        }

        public static string IdentifierFromDiscoveryString(string ds)
        {
            string outString;
            var dict = new Dictionary<string, string>
            {
                {"ds", ds}
            };
            var sistr = SistrFactory.MakeSistr('b', "getidds", dict);
            var result = SendSistr(IntPtr.Zero, sistr, out outString);

            if (result < 0)
            {
                return null;
            } else { 
                return outString;
            }  
        }

        public static ToyType TypeFromDiscoveryString(string ds)
        {
            string outString;
            var dict = new Dictionary<string, string>
            {
                {"ds", ds}
            };
            var sistr = SistrFactory.MakeSistr('b', "gettypeds",  dict);
            var result = SendSistr(IntPtr.Zero, sistr, out outString);

            if (result < 0)
            {
                return ToyType.None;
            } else {
                return (ToyType)int.Parse(outString);
            }
        }

		/// <summary>
		/// SHOULD NOT BE USED. USE SDK VERSION INSTEAD
		/// </summary>
		public static void ReadBuildId()
        {
            var sistr = SistrFactory.MakeSistr('b', "getbuildid");
            SendSistr(sistr);
        }

		/// <summary>
		/// SHOULD NOT BE USED. USE SDK VERSION INSTEAD.
		/// </summary>
		public static void ReadBluetoothState()
        {
            var sistr = SistrFactory.MakeSistr('b', "getbthstate");
            SendSistr(sistr);
        }

		/// <summary>
		/// Set to true causes all async packets sent from the SDK to be forwared to the parse function
		///	set to false results in async packets just being ignored except for the prc'd code in android
		///	behaving as before in the case of battery state changes (and new comm lost) being coded in C++.
		/// </summary>
		/// <param name="enable">A boolean value that enables or disables forwarding of all async packets.</param>
        public static void EnableForwardAllAsyncs(bool enable)
        {
            var states = new Dictionary<string, string>
            {
                {"enable", enable ? "1" : "0"}
            };

            var sistr = SistrFactory.MakeSistr('b', "forwardasyncs", states);
            SendSistr(sistr);
        }

		/// <summary>
		/// Used to temporarily stop the NativeBridge receiving any messages. Note that these will be re-enabled when an app that Sytavan is backgrounded and foregrounded again. 
		/// This is an important part of correctly integrating SDK with mobile platform behaviors (e.g. you app will get config blocks from the device when you get notifications, 
		/// plug it into your laptop, etc)
		/// </summary>
		public static void Pause()
        {
			SCB_unregisterReceivedSistrCallback(SistrReceivedCallback);
            _eventQueue.AppExiting -= EventQueue_AppExiting;
        }

		/// <summary>
		/// If Pause() has been called, this will re-enable messages, and make them available again. This is generally taken care of explicitly by the app's lifecycle 
		/// (when an app is resumed).
		/// </summary>
		public static void Resume() 
		{
			SCB_registerReceivedSistrCallback(SistrReceivedCallback);
            _eventQueue.AppExiting += EventQueue_AppExiting;
		}

        private static void EventQueue_AppExiting(object sender, EventArgs e) 
		{
            SCB_unregisterReceivedSistrCallback(SistrReceivedCallback);
            _eventQueue.AppExiting -= EventQueue_AppExiting;
            SCB_SDKFinal();
            _initialized = false;
        }

#region sistr_callback
			
		[AOT.MonoPInvokeCallback(typeof(SistrReceivedHandler))]
        private static void SistrReceived(IntPtr sistrObject, string sistr) {

            if (string.IsNullOrEmpty(sistr))
            {
                Debug.DLog.Warn("Error parsing sistr string. String is null or empty");
                return;
            }

			var parsedSistr = SistrFactory.ParseSistr(sistr);
			
			if (parsedSistr == null) {
                Debug.DLog.Warn("Error parsing sistr string. String = " + sistr);
                return;
            }

			var tmp = new UnityEventQueue.UnityEvent(
				delegate() { 
                    Debug.DLog.LowLevel("Received sistr: " + sistr);

					if (ReceivedSistr != null)
					{
						ReceivedSistr(null, new ReceivedSistrEventArgs(sistrObject, parsedSistr));
					}
			});
			UnityEventQueue.Instance.Enqueue(tmp);			
        }

        public static event EventHandler<ReceivedSistrEventArgs> ReceivedSistr;

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern int SCB_SDKInit();

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SCB_SDKFinal();

		private delegate void SistrReceivedHandler(IntPtr sistrObject, string sistr);

		// One delegate for the native side to hold: kept alive here, and the same one unregistered.
		private static readonly SistrReceivedHandler SistrReceivedCallback = SistrReceived;

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SCB_registerReceivedSistrCallback(SistrReceivedHandler callback);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SCB_unregisterReceivedSistrCallback(SistrReceivedHandler callback);
			
		[DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern int SCB_createToy(out IntPtr outToy);
			
		[DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SCB_destroyToy(IntPtr toy);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern int SCB_sendSistr(IntPtr sistrObject, string sistr, out IntPtr outString, out int outStringLength);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern int SCB_freeOutData(IntPtr outData);
#endregion
    } // NativeBridge
} // Sytavan.Bridge
