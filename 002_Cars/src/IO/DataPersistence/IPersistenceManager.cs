namespace IO.DataPersistence {
    /// <summary>
    /// Keeps objects as serialized entries and writes them out only when their contents have
    /// changed.
    /// </summary>
    public interface IPersistenceManager {

        /// <summary>
        /// Serializes the provided <param name="data"/> object
        /// </summary>
        void AddPersistenceEntry<T>(T data);

        /// <summary>
        /// Clears all entries in the persistence manager.
        /// </summary>
        void ClearEntries();

        /// <summary>
        /// Writes the objects to file if changed.
        /// </summary>
        void WriteIfChanged();

        /// <summary>
        /// Runs a diff between the current entries and the provided 
        /// <param name="instance"/>. If a match is found, returns the original, 
        /// otherwise returns <c>null</c>.
        /// </summary>
        /// <param name="instance"></param>
        /// <returns></returns>
        T FindMatchingInstance<T>(T instance);

        /// <summary>
        /// True when the tracked entry for this exact instance has been marked as changed. False
        /// when the instance is not tracked.
        /// </summary>
        bool InstanceWillBeUpdated<T>(T instance);

        /// <summary>
        /// Reads the data into an object
        /// </summary>
        void ReadDataIntoEntries();

        /// <summary>
        /// Removes a <param name="instance"/> from the data set.
        /// </summary>
        /// <param name="instance"></param>
        void RemovePersistenceEntry<T>(T instance);

        /// <summary>
        /// Gets the entry count.
        /// </summary>
        /// <value>The entry count.</value>
        int EntryCount { get; }
    }
}
