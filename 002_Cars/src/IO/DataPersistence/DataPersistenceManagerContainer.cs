/*
 * Component that forwards each IPersistenceManager call to the DataPersistenceManagerBehaviour
 * singleton.
 */
namespace IO.DataPersistence {
    using UnityEngine;
    public class DataPersistenceManagerContainer : MonoBehaviour, IPersistenceManager
    {

        private IPersistenceManager _manager;

        /// <summary>
        /// The singleton is fetched in Start, so any call made before this object's Start reaches a
        /// null manager.
        /// </summary>
        void Start() {
            _manager = DataPersistenceManagerBehaviour.Instance;
        }

        public int EntryCount {
            get {
                return _manager.EntryCount;
            }
        }

        public void AddPersistenceEntry<T>(T data) {
            _manager.AddPersistenceEntry( data );
        }

        public void ClearEntries() {
            _manager.ClearEntries();
        }

        public T FindMatchingInstance<T>(T instance) {
            return _manager.FindMatchingInstance( instance );
        }

        public bool InstanceWillBeUpdated<T>(T instance) {
            return _manager.InstanceWillBeUpdated( instance );
        }

        public void ReadDataIntoEntries() {
            _manager.ReadDataIntoEntries();
        }

        public void RemovePersistenceEntry<T>(T instance) {
            _manager.RemovePersistenceEntry( instance );
        }

        public void WriteIfChanged() {
            _manager.WriteIfChanged();
        }
    }
}
