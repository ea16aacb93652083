namespace ICSharpCode.SharpZipLib.Zip
{
    /// <summary>
    /// Operation to perform.
    /// </summary>
	public enum TestOperation
	{
        /// <summary>
        /// Setting up tests.
        /// </summary>
		Initialising,

        /// <summary>
        /// About to test a entry.
        /// </summary>
		EntryHeader,

        /// <summary>
        /// Testing a entry.
        /// </summary>
		EntryData,

        /// <summary>
        /// At the end of testing an entry.
        /// </summary>
		EntryComplete,

        /// <summary>
        /// Performing miscellaneous test operations.
        /// </summary>
		MiscellaneousTests,

        /// <summary>
        /// Testing is complete.
        /// </summary>
		Complete
	}

    /// <summary>
    /// Status returned returned by test operations.
    /// </summary>
	public enum TestStrategy
	{
        /// <summary>
        /// Find the first error only.
        /// </summary>
		FindFirstError,

        /// <summary>
        /// Find all possible errors.
        /// </summary>
		FindAllErrors,
	}
}
