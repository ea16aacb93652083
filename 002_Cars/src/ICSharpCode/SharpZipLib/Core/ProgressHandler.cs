namespace ICSharpCode.SharpZipLib.Core
{

    /// <summary>
    /// Delegate invoked after set amounts of data have been processed.
    /// </summary>
    public delegate void ProgressHandler(object sender, ProgressEventArgs e);
}
