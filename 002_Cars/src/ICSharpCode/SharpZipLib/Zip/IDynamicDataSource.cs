using System.IO;
using ICSharpCode.SharpZipLib.Core;

namespace ICSharpCode.SharpZipLib.Zip
{
	/// <summary>
	/// Provides dynamic entry data for update.
	/// </summary>
	public interface IDynamicDataSource
	{
		/// <summary>
		/// Returns a <see cref="Stream"></see> providing data for an entry.
		/// </summary>
		/// <param name="entry">The entry to query data for.</param>
		/// <param name="name">The name for data if known.</param>
		/// <returns>Returns a stream providing data; or null if not available</returns>
		Stream GetSource(ZipEntry entry, string name);
	}
	
}
