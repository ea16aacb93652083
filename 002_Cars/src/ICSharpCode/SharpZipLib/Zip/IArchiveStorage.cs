using System;
using System.IO;

namespace ICSharpCode.SharpZipLib.Zip
{

	/// <summary>
	/// Defines facilities for data storage when updating Zip Archives.
	/// </summary>
	public interface IArchiveStorage
	{
		/// <summary>
		/// Gets a value indicating the <see cref="FileUpdateMode">update mode</see> applicable.
		/// </summary>
		FileUpdateMode UpdateMode { get; }

		/// <summary>
		/// Get the stream to use to write the archive output.
		/// </summary>
		/// <returns>The output stream.</returns>
		/// <remarks>The value returned depends on the <see cref="UpdateMode"/>.</remarks>
		Stream GetTemporaryOutput();

		/// <summary>
		/// Convert the temporary archive output to its final form.
		/// </summary>
		Stream ConvertTemporaryToFinal();

		/// <summary>
		/// Make a temporary copy of the original source stream.
		/// </summary>
		/// <param name="stream">The input stream to copy data from.</param>
		Stream MakeTemporaryCopy(Stream stream);

		/// <summary>
		/// Open a suitable <see cref="Stream"/> for <paramref name="stream">original source</paramref> data. 
		/// </summary>
		/// <param name="stream">The original input source.</param>
		Stream OpenForDirectUpdate(Stream stream);

		/// <summary>
		/// Dispose of this instance.
		/// </summary>
		void Dispose();
	}
}
