namespace ICSharpCode.SharpZipLib.Core
{
    /// <summary>
    /// Provides a framework for filtering file system entries.
    /// </summary>
    public interface IScanFilter
    {
        /// <summary>
        /// Test a name to see if it 'matches' the filter.
        /// </summary>
        /// <param name="name">The name to test.</param>
        /// <returns>True if the name matches, false otherwise.</returns>
        bool IsMatch(string name);
    }
}
