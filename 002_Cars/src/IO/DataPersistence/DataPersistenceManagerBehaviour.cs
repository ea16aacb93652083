/*
 * Scene singleton that owns a DataPersistenceManager backed by a file-system provider and forwards
 * every IPersistenceManager call to it.
 */
namespace IO.DataPersistence
{
    using UnityEngine;

    public class DataPersistenceManagerBehaviour : SingletonBehaviour<DataPersistenceManagerBehaviour>, IPersistenceManager
    {

        [SerializeField]
        private FileSystemPersistentDataProvider _dataProvider;

        [SerializeField]
        private bool _writeOnDestroy;

        private IPersistenceManager _manager;

        public int EntryCount {
            get {
                return _manager.EntryCount;
            }
        }

        /// <summary>
        /// The provider sets its file path in its own Awake; if that has not run yet, the path is
        /// null, File.Exists returns false and nothing is loaded.
        /// </summary>
        private void Awake() {
            _manager = new DataPersistenceManager( _dataProvider );
            _manager.ReadDataIntoEntries();
        }

       /// <summary>
       /// Only with _writeOnDestroy set are changes saved and entries cleared here; otherwise
       /// nothing is written on destruction.
       /// </summary>
       protected override void OnDestroy() {
            if ( _writeOnDestroy ) {
                WriteIfChanged();
                ClearEntries();
            }
        }

        public void AddPersistenceEntry<T>( T data ) {
            _manager.AddPersistenceEntry( data );
        }

        public void ClearEntries() {
            _manager.ClearEntries();
        }

        public T FindMatchingInstance<T>( T instance ) {
            return _manager.FindMatchingInstance( instance );
        }

        public bool InstanceWillBeUpdated<T>( T instance ) {
            return _manager.InstanceWillBeUpdated( instance );
        }

        public void ReadDataIntoEntries() {
            _manager.ReadDataIntoEntries();
        }

        public void RemovePersistenceEntry<T>( T instance ) {
            _manager.RemovePersistenceEntry( instance );
        }

        public void WriteIfChanged() {
            _manager.WriteIfChanged();
        }
    }
}
