/*
 * Dictionary key holding a persisted object; only Instance is serialized, and Type is rebuilt from
 * it on load.
 */
namespace IO.DataPersistence {
    using System;
    using WelvaFen;

    [SytavanBinarySerializable]
    public class PersistenceIdentifier {

        [SytavanBinarySerializable]
        public object Instance { get; set; }

        public Type Type { get; set; }
    }
}
