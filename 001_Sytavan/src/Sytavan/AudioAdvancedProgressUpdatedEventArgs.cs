using System;

namespace Sytavan
{
	/// <summary>
	/// Event args with the progress of an audio upload, broken down by file.
	/// </summary>
	/// Warning: This is experimental.
	[Serializable]
	public sealed class AudioAdvancedProgressUpdatedEventArgs : EventArgs
	{
		/// <summary>
		/// The parameter order differs from the property order. totalFiles comes from "files", and
		/// currentProgress falls back to 0 when unparsable.
		/// </summary>
		public AudioAdvancedProgressUpdatedEventArgs(float progress, int totalFiles, int currentFile, float currentProgress)
		{
			Progress = progress;
			TotalFiles = totalFiles;
			CurrentFile = currentFile;
			CurrentProgress = currentProgress;
		}
		/// <summary>
		/// The overall progress.
		/// </summary>
		public float Progress { get; private set; }
		/// <summary>
		/// The current file's progress.
		/// </summary>
		public float CurrentProgress { get; private set; }
		/// <summary>
		/// The total number of files to uplaod.
		/// </summary>
		public int TotalFiles { get; private set; }
		/// <summary>
		/// The current file number.
		/// </summary>
		public int CurrentFile { get; private set; }
	}
}
