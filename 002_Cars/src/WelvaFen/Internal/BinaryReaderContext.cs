/*
 * Maps object ids to instances already built during one read, so references in the stream resolve
 * to those same objects. The id is an Int16 taken from the first two raw bytes in machine byte
 * order. Registering a duplicate id throws, and so does looking up an unknown one.
 */
using System;
using System.Collections.Generic;

namespace WelvaFen.Internal
{
    public class BinaryReaderContext
    {
        readonly IDictionary<Int16, object> ObjectLookupById = new Dictionary<Int16, object>();
        public void RegisterIdentifier(byte[] identifierBytes, object o)
        {
            // The bytes need at least two entries; only the first two are read, for example {5,0}
            // gives 5 on little-endian.
            var value = BitConverter.ToInt16(identifierBytes, 0);
            if (ObjectLookupById.ContainsKey(value))
                throw new SytavanBinarySerializationException("SlipBinaryReaderContext already contains object for identifier: " + value);

            ObjectLookupById[value] = o;
        }

        public object GetObjectFromIdentifier(byte[] identifier)
        {
            var identifierValue = BitConverter.ToInt16(identifier, 0);

            if (!ObjectLookupById.ContainsKey(identifierValue))
                throw new SytavanBinarySerializationException("Object referenced at id: {0} does not exist in the reader context", identifierValue);
            
            return ObjectLookupById[identifierValue];
        }
    }
}
