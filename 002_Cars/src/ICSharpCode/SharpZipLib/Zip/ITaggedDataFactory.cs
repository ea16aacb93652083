namespace ICSharpCode.SharpZipLib.Zip
{
	/// <summary>
	/// Defines a factory for "tagged data" instances.
	/// </summary>
	interface ITaggedDataFactory
	{
		/// <summary>
		/// Create a tagged data instance.
		/// </summary>
		/// <param name="tag">The tag for the tagged data.</param>
		/// <param name="data">The data comtent.</param>
		/// <param name="offset">The offset within the data.</param>
		/// <param name="count">The length of the data.</param>
		/// <returns>The tagged data instance.</returns>
		ITaggedData Create(short tag, byte[] data, int offset, int count);
	}
}
