using System;
using UnityEngine;

namespace Cars.Microphone
{
	/// <summary>
	/// The phone's microphone for the whole app. It starts listening only once it is initialized,
	/// which needs the microphone permission: until then, asking it to listen asks for the
	/// permission.
	/// </summary>
	public class MicrophoneConfigurableBehaviour : SingletonBehaviour<MicrophoneConfigurableBehaviour>
	{
		private bool _initialized;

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
