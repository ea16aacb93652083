using System;

namespace Sytavan
{
	/// <summary>
	/// Event args with information about a received audio manifest.
	/// </summary>
	/// Warning: This is experimental.
	[Serializable]
	public sealed class AudioInfoReceivedEventArgs : EventArgs
	{
		/// <summary>
		/// locked and complete are true only when the field equals "1". language is the raw "lang"
		/// string, and uploadManifest sends it as an integer.
		/// </summary>
		public AudioInfoReceivedEventArgs(bool locked, string language, int revision, bool complete)
		{
			Locked = locked;
			Language = language;
			Revision = revision;
			Complete = complete;

		}
		/// <summary>
		/// If <c>true</c>, this language is locked for upload.
		/// </summary>
		public bool Locked { get; private set; }
		/// <summary>
		/// The language of this audio manifest.
		/// </summary>
		public string Language { get; private set; }
		/// <summary>
		/// The revision of this audio manifest.
		/// </summary>
		public int Revision { get; private set; }
		/// <summary>
		/// If <c>true</c>, this upload is complete
		/// </summary>
		public bool Complete { get; private set; }
	}
}
