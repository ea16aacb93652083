using System;

namespace Cars.Microphone
{
	/// <summary>
	/// Hands the native microphone configuration to the native code that listens through it.
	/// </summary>
	public interface IMicrophoneConfigurable
	{
		IntPtr GetMicrophoneConfiguration();
	}
}
