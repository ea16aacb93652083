/*
 * Serialized record for one persisted object: its bytes, their MD5 hash, and whether the last diff
 * found a change.
 */
namespace IO.DataPersistence {
    using WelvaFen;

    [SytavanBinarySerializable]
    public class PersistenceData {

        [SytavanBinarySerializable]
        public string MD5 { get; set; }

        [SytavanBinarySerializable]
        public byte[] data { get; set; }

        [SytavanBinarySerializable]
        public bool HasUpdate { get; set; }

    }
}
