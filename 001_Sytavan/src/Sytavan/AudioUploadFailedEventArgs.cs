using System;

namespace Sytavan
{
	/// <summary>
	/// Event args with the cause of an audio upload failure.
	/// </summary>
	/// Warning: This is experimental.
	[Serializable]
	public sealed class AudioUploadFailedEventArgs : EventArgs
	{
		/// <summary>
		/// error is the integer parsed from the "code" field of an aufail message.
		/// </summary>
		public AudioUploadFailedEventArgs(int error)
		{
			Error = error;
		}
		
		/// <summary>
		/// The error code for this failure.
		/// </summary>
		public int Error { get; private set; }
	}
}
