using System;
using ICSharpCode.SharpZipLib.Core;

namespace ICSharpCode.SharpZipLib.Zip
{
  /// <summary>
  /// Delegate invoked during <see cref="ZipFile.TestArchive(bool,TestStrategy,ZipTestResultHandler)">testing entries</see> in a zip file.
  /// </summary>
  public delegate void ZipTestResultHandler(TestStatus status, string message);
}
