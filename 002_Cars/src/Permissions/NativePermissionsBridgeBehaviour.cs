/*
 * Bridges microphone permission requests to native functions through a pinned handle to this
 * component. Awake pins the object, records it in a static map keyed by the handle's pointer and
 * passes that pointer as user data to PermissionRequest_Make; Start registers the static callback,
 * which finds the instance by that pointer and raises MicrophonePermissionResponseReceived. In
 * this build the PermissionRequest_ functions do nothing, Make returns IntPtr.Zero, and the
 * current status comes from the serialized field.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using AOT;
using Common;
using UnityEngine;

namespace Permissions
{
	public class NativePermissionsBridgeBehaviour : MonoBehaviour, IPermissionRequestBridge
	{
		[SerializeField] private AuthorizationStatus _editorAndAndroidDefaultMicrophonePermission;
		
		private IntPtr _nativeInstancePointer;
		private IntPtr _localInstancePointer;
		private GCHandle _localInstancePinnedHandle;
		/// <summary>
		/// Static so the static native callback, which receives only the user-data pointer, can
		/// reach the owning instance.
		/// </summary>
		private static Dictionary<IntPtr, object> Instances = new Dictionary<IntPtr, object>();
		
		public event EventHandler<PermissionRequestEventArgs> MicrophonePermissionResponseReceived;
		
		private void Awake()
        {
            _localInstancePinnedHandle = GCHandle.Alloc(this);
            _localInstancePointer = GCHandle.ToIntPtr(_localInstancePinnedHandle);
            Instances.Add(_localInstancePointer, this);
            _nativeInstancePointer = PermissionRequest_Make(_localInstancePointer);
		}

		private void Start ()
		{
				var nativePointer = _nativeInstancePointer;
				PermissionRequest_RegisterMicrophonePermissionCallback (nativePointer, MicrophonePermissionRequestResponded);
		}

		/// <summary>
		/// The callback must be static and carry this attribute so it can be handed to native code
		/// under ahead-of-time compilation.
		/// </summary>
		[MonoPInvokeCallback(typeof(PermissionsResponseCallback))]
		private static void MicrophonePermissionRequestResponded (bool granted, IntPtr userData)
		{
			(Instances[userData] as IPermissionRequestBridge)?.SendMicrophoneResponseReceived(granted);
		}

		public void RequestMicrophonePermissions()
		{
			Debug.Log("JDOE++ nativeInstancePointer is NOT NULL");
			PermissionRequest_Microphone (_nativeInstancePointer);
		}
		
		public AuthorizationStatus GetCurrentMicrophonePermissionsStatus()
		{
			return (AuthorizationStatus)(PermissionRequest_GetCurrentMicrophonePermissions());
		}

		public void SendMicrophoneResponseReceived(bool granted)
		{
			// The native boolean maps only to Authorized or Denied.
			var response = granted ? AuthorizationStatus.Authorized : AuthorizationStatus.Denied;
			MicrophonePermissionResponseReceived?.Invoke(this, new PermissionRequestEventArgs{ AuthorizationStatus = response });
		}

		private void OnDestroy()
		{
			PermissionRequest_Free(_nativeInstancePointer);
			Instances.Remove(_localInstancePointer);
		}

		private static IntPtr PermissionRequest_Make (IntPtr userData)
		{
			//Do nothing for Android
			return IntPtr.Zero;
		}

		private static void PermissionRequest_Free (IntPtr nativePointer)
		{
			//Do nothing for Android
		}

		private static void PermissionRequest_RegisterMicrophonePermissionCallback (
			IntPtr nativeInstancePointer, 
			PermissionsResponseCallback callback)
		{
			//Do nothing for Android
		}

		private static void PermissionRequest_Microphone (IntPtr nativeInstancePointer)
		{
			//Do nothing for Android
		}

		private int PermissionRequest_GetCurrentMicrophonePermissions ()
		{
			return (int)_editorAndAndroidDefaultMicrophonePermission;
		}
	}
}
