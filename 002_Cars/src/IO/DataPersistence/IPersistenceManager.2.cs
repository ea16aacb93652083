/*
 * Keeps typed entries for persistence. Entries are added, removed, matched or cleared, read in
 * through ReadDataIntoEntries and saved through WriteIfChanged.
 */
namespace IO.DataPersistence
{
    public interface IPersistenceManager
    {
        int EntryCount { get; }

        bool InstanceWillBeUpdated<T>(T instance);

        T FindMatchingInstance<T>(T instance);

        void AddPersistenceEntry<T>(T data);

        void RemovePersistenceEntry<T>(T instance);

        void ClearEntries();

        void WriteIfChanged();

        void ReadDataIntoEntries();
    }
}
