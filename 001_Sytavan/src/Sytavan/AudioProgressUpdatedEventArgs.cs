using System;

namespace Sytavan
{
	/// <summary>
	/// Event args with the progress of an audio upload.
	/// </summary>
	/// Warning: This is experimental.
	[Serializable]
	public sealed class AudioProgressUpdatedEventArgs : EventArgs
	{
		/// <summary>
		/// progress is the value parsed from the "progress" field of an auprog message.
		/// </summary>
		public AudioProgressUpdatedEventArgs(float progress)
		{
			Progress = progress;
		}
		/// <summary>
		/// The overall progress.
		/// </summary>
		public float Progress { get; private set; }
	}
}
