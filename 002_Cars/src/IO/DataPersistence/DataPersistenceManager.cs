/*
 * Keeps a set of live objects to be saved, each paired with its last serialized bytes and their
 * MD5 hash. It writes the whole set through a data provider only when the last diff found a
 * changed hash. AddPersistenceEntry registers objects by reference. WriteIfChanged re-serializes
 * every instance, records changes, and writes the serialized dictionary. ReadDataIntoEntries
 * rebuilds instances from the provider's bytes. Lookups scan the dictionary linearly, matching by
 * type and reference or by type and hash.
 */
namespace IO.DataPersistence {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using WelvaFen;
    using IO.Utils;
    using Utils;
    using UnityEngine.Assertions;

    [SytavanBinarySerializable]
    public class TestData {

        [SytavanBinarySerializable]
        public int Num { get; set; }

        [SytavanBinarySerializable]
        public String Name { get; set; }
    }

    public class DataPersistenceManager : IPersistenceManager {

        IPersistentDataProvider _dataProvider;

        bool _needsWrite;

       private BinarySerializer _serializer = new BinarySerializer();

        /// <summary>
        /// Keys hold the live instance and its runtime type; values hold the bytes and hash last
        /// recorded for it.
        /// </summary>
        private Dictionary<PersistenceIdentifier, PersistenceData> _persistanceEntries = new Dictionary<PersistenceIdentifier, PersistenceData>();

        public DataPersistenceManager(IPersistentDataProvider dataProvider) {
            _dataProvider = dataProvider;
        }

        public int EntryCount {
            get { return _persistanceEntries.Count; }
        }

        public void ClearEntries() {
            _persistanceEntries.Clear();
        }

        public void WriteIfChanged() {
            UpdateDiffEntries();
            if( _needsWrite ) {
                // The full dictionary is serialized, so each write carries every entry, changed or
                // not.
                byte[] data = Serialize(_persistanceEntries);
                _dataProvider.Write( data );
                _needsWrite = false;
                // After a write, InstanceWillBeUpdated reports false for every entry until a later
                // diff finds a change.
                foreach ( var value in _persistanceEntries.Values ) {
                    value.HasUpdate = false;
                }
            }
        }

        public T FindMatchingInstance<T>( T instance ) {
            // Matching is by content: the argument is hashed and compared with each stored hash as
            // of the last add or diff, restricted to entries whose type is exactly T, returning
            // default(T) if none match.
            string hashString = IOUtils.GenerateMD5HashString( _serializer.Serialize( instance ) );
            var key = FindInstance<T>( hashString );
            return key == null ? default(T) : (T) key.Instance;
        }

        public void ReadDataIntoEntries() {
            byte[] data = _dataProvider.Read();
            if ( data != null && data.Length > 0 ) {

				// Each key's Instance is rebuilt from its value's stored bytes, and its Type from
				// the result, since Type is not serialized; the instance is then registered
				// afresh, so the loaded hashes and flags are discarded.
				var entries = _serializer.Deserialize<Dictionary<PersistenceIdentifier, PersistenceData>>( data );

                foreach ( var entry in entries ) {
                    entry.Key.Instance = _serializer.Deserialize( entry.Value.data );
                    entry.Key.Type = entry.Key.Instance.GetType();
					AddPersistenceEntry( entry.Key.Instance );
                }

            }
        }

        public bool InstanceWillBeUpdated<T>( T instance ) {
            var targetKey = FindKey( instance );
            // An unregistered instance gives false.
            return targetKey != null ? _persistanceEntries[ targetKey ].HasUpdate : false;
        }

        public void AddPersistenceEntry<T>( T instance ) {
            byte[] serializedData = _serializer.Serialize( instance );
            string md5 = IOUtils.GenerateMD5HashString( serializedData );
            // Lookup is by type and reference, so adding the same object twice keeps one entry,
            // while an equal but separate object gets its own entry.
            var targetKey = FindKey( instance );
            if ( targetKey == null ) {
                var entry = GenerateEntry<T>( instance, md5, serializedData );
                _persistanceEntries.Add( entry.Key, entry.Value );
            }      
        }

        public void RemovePersistenceEntry<T>( T instance ) {
            var targetKey = FindKey( instance );
            if ( targetKey != null ) {
                _persistanceEntries.Remove( targetKey );
            }
        }

        private void UpdateDiffEntries() {
            string md5 = string.Empty;
            // Each registered instance is serialized again and compared with its stored record; on
            // a change the new hash and bytes are stored and the entry is flagged.
            _persistanceEntries.ToList().ForEach( (entry) => {
                byte[] data = _serializer.Serialize( entry.Key.Instance );
                md5 = IOUtils.GenerateMD5HashString( data );
                if ( ShouldUpdateExistingData( data, md5, entry.Key ) ) {
                    entry.Value.MD5 = md5;
                    entry.Value.data = data;
                    entry.Value.HasUpdate = true;
                    _needsWrite = true;
                }
            } );
        }

        private KeyValuePair<PersistenceIdentifier, PersistenceData> GenerateEntry<T>(T instance, string md5, byte[] serializedData) {
            // New entries start unflagged with their current hash, so adding an object does not by
            // itself cause a write; it is written only alongside some entry that changed.
            var key = new PersistenceIdentifier { 
                Type = instance.GetType(),
                Instance = instance
            };
            var data = new PersistenceData {
                MD5 = md5,
                data = serializedData,
                HasUpdate = false
            };
            return new KeyValuePair<PersistenceIdentifier, PersistenceData>( key, data );
        }

        private byte[] Serialize<T>( T data ) {
            return _serializer.Serialize( data );
        }

        private PersistenceIdentifier FindInstance<T>(string md5) {
            // FirstOrDefault yields a default pair when nothing matches, whose Key is null.
            var result = _persistanceEntries.FirstOrDefault( (arg) => {
                return arg.Value.MD5 == md5 && arg.Key.Type == typeof( T );
            } );
            return result.Key;
        }

        private PersistenceIdentifier FindKey(Type t) {
            var result = _persistanceEntries.FirstOrDefault( (arg) => {
                return arg.Key.Type == t;
            } );
            return result.Key;
        }

        private PersistenceIdentifier FindKey( System.Object obj ) {
            var result = _persistanceEntries.FirstOrDefault( (arg) => {
                return arg.Key.Type == obj.GetType()
                    && arg.Key.Instance == obj;
            } );
            return result.Key;
        }

        /// <summary>
        /// An entry counts as changed only when its hash differs from the stored one.
        /// </summary>
        private bool ShouldUpdateExistingData( byte[] serializedData, string md5, PersistenceIdentifier key ) {
            return _persistanceEntries[ key ].MD5 != md5
                && _persistanceEntries[ key ].data != serializedData;
        }
    }
}
