using System;
using UnityEngine;

namespace Cars.Microphone
{
	/// <summary>
	/// Scene-local front for the app's microphone: passes on its events and its initialization.
	/// </summary>
	public class MicrophoneConfigurableContainerBehaviour : MonoBehaviour
	{
		private MicrophoneConfigurableBehaviour _microphone;

		public event EventHandler<EventArgs> RequestPermission;
		public event EventHandler<EventArgs> MicrophoneInitialized;

		private void Awake()
		{
			_microphone = MicrophoneConfigurableBehaviour.Instance;
			_microphone.RequestPermission += Microphone_RequestPermission;
			_microphone.MicrophoneInitialized += Microphone_MicrophoneInitialized;
		}

		public void InitializeMicrophone()
		{
			_microphone.Initialize();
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
			if (_microphone != null)
			{
				_microphone.RequestPermission -= Microphone_RequestPermission;
				_microphone.MicrophoneInitialized -= Microphone_MicrophoneInitialized;
			}
		}
	}
}
