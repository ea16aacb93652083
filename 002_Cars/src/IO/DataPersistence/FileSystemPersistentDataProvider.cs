/*
 * Stores the persistence bytes in a single file, persistence.bytes, under Unity's persistent data
 * path.
 */
namespace IO.DataPersistence {
    using System.IO;
    using UnityEngine;

    public class FileSystemPersistentDataProvider : MonoBehaviour, IPersistentDataProvider {

        private string _path;

        void Awake() {
            _path = Path.Combine( Application.persistentDataPath, "persistence.bytes" );
        }

        public byte[] Read() {
            // A missing file reads as null, which the manager treats as no stored data.
            return File.Exists( _path ) ? File.ReadAllBytes( _path ) : null;
        }

        public void Write( byte[] data ) {
            File.WriteAllBytes( _path, data );
        }
    }
}
