/*
 * Keeps the persistence bytes in memory only; Read returns the last array written, or null before
 * any write.
 */
namespace IO.DataPersistence {
    using UnityEngine;

    public class LMQPersistentDataProvider : MonoBehaviour, IPersistentDataProvider {

        private byte[] _data;

        public byte[] Read() {
            return _data;
        }

        public void Write( byte[] data ) {
            _data = data;
        }
    }
}
