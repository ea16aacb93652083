using System;

namespace ICSharpCode.SharpZipLib.Zip
{
	/// <summary>
	/// The method to use for processing archive contents
	/// </summary>
	public enum CompressionMethod
	{
		/// <summary>
		/// Stored, no compression
		/// </summary>
		Stored = 0,
		/// <summary>
		/// Deflated
		/// </summary>
		Deflated = 8,
		/// <summary>
		/// Deflate64, not supported
		/// </summary>
		Deflate64 = 9,
		/// <summary>
		/// BZip2
		/// </summary>
		BZip2 = 11,
		
		/// <summary>
		/// WinZip special for AES encryption, Now Obsolete
		/// </summary>
		WinZipAES = 99
	}
}
