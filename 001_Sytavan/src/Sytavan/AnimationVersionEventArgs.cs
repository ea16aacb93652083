using System;

namespace Sytavan
{
	/// <summary>
	/// Contains the animation version information sent in a GetAnimationVersionAsync response.
	/// </summary>
	public class AnimationVersionEventArgs : EventArgs
	{
		/// <summary>
		/// The version is stored unchanged as VersionCRC, and nothing checks its value.
		/// </summary>
		public AnimationVersionEventArgs (uint version) 
		{
			VersionCRC = version;
		}

		/// <summary>
		/// Gets the version CRC.
		/// </summary>
		/// <value>The version CRC.</value>
		public uint VersionCRC { get; private set; }
	}
}
