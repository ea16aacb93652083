using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Cars.Microphone
{
	/// <summary>
	/// The phone's microphone for the whole app. It starts listening only once it is initialized,
	/// which needs the microphone permission: until then, asking it to listen asks for the
	/// permission. Native listeners get its configuration (sample rate and channels) as a native
	/// block.
	/// </summary>
	public class MicrophoneConfigurableBehaviour : SingletonBehaviour<MicrophoneConfigurableBehaviour>, IMicrophoneConfigurable
	{
		private const int SAMPLE_RATE = 44100;
		private const int CHANNELS = 1;

		private bool _initialized;
		private IntPtr _configuration;

		public event EventHandler<EventArgs> RequestPermission;
		public event EventHandler<EventArgs> MicrophoneInitialized;

		public bool IsListening { get; private set; }

		public void StartListening()
		{
			if (!_initialized)
			{
				RequestPermission.Raise(this, EventArgs.Empty);
				return;
			}
			IsListening = true;
		}

		public void StopListening()
		{
			IsListening = false;
		}

		public IntPtr GetMicrophoneConfiguration()
		{
			if (_configuration == IntPtr.Zero)
			{
				_configuration = Marshal.AllocHGlobal(2 * sizeof(int));
				Marshal.WriteInt32(_configuration, SAMPLE_RATE);
				Marshal.WriteInt32(_configuration, sizeof(int), CHANNELS);
			}
			return _configuration;
		}

		protected override void OnDestroy()
		{
			if (_configuration != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(_configuration);
				_configuration = IntPtr.Zero;
			}
			base.OnDestroy();
		}

		/// <summary>
		/// Called once the permission is granted.
		/// </summary>
		public void Initialize()
		{
			_initialized = true;
			IsListening = true;
			MicrophoneInitialized.Raise(this, EventArgs.Empty);
		}
	}
}
