/*
 * Reads the app-wide microphone singleton once in Awake. It re-raises that singleton's two events
 * with this container as the sender, and its two methods call straight through.
 */
using System;
using UnityEngine;

namespace Cars.Microphone
{
	/// <summary>
	/// Scene-local front for the app's microphone: passes on its events, its initialization and its
	/// configuration.
	/// </summary>
	public class MicrophoneConfigurableContainerBehaviour : MonoBehaviour, IMicrophoneConfigurable
	{
		private MicrophoneConfigurableBehaviour _microphone;

		public event EventHandler<EventArgs> RequestPermission;
		public event EventHandler<EventArgs> MicrophoneInitialized;

		private void Awake()
		{
			// Every member relies on this reference, so a call that arrives before Awake has run
			// would find _microphone null.
			_microphone = MicrophoneConfigurableBehaviour.Instance;
			_microphone.RequestPermission += Microphone_RequestPermission;
			_microphone.MicrophoneInitialized += Microphone_MicrophoneInitialized;
		}

		public void InitializeMicrophone()
		{
			// Initializing through the container marks the shared microphone as initialized and
			// listening for the whole app, not just for this scene.
			_microphone.Initialize();
		}

		public IntPtr GetMicrophoneConfiguration()
		{
			return _microphone.GetMicrophoneConfiguration();
		}

		private void Microphone_RequestPermission(object sender, EventArgs e)
		{
			RequestPermission.Raise(this, e);
		}

		private void Microphone_MicrophoneInitialized(object sender, EventArgs e)
		{
			MicrophoneInitialized.Raise(this, e);
		}

		private void OnDestroy()
		{
			// Without removing these handlers, the singleton would keep referencing this destroyed
			// container and keep raising events into it.
			if (_microphone != null)
			{
				_microphone.RequestPermission -= Microphone_RequestPermission;
				_microphone.MicrophoneInitialized -= Microphone_MicrophoneInitialized;
			}
		}
	}
}
