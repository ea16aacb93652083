/*
 * Public front for the WelvaFen format. Serialize runs the internal writer over an in-memory
 * stream and returns its bytes. The two Deserialize overloads hand the bytes to the internal
 * reader, one of them casting the result to T.
 */
using System;
using System.IO;
using WelvaFen.Internal;

namespace WelvaFen
{
    public class BinarySerializer 
    {
        public byte[] Serialize(Object obj)
        {
            var stream = new MemoryStream();
            var writer = new WelvaFen.Internal.BinaryWriter(stream);
            writer.Write(obj);
            // The bytes are copied out of the stream before it is disposed.
            var bytes = stream.ToArray();
            stream.Dispose();
            return bytes;
        }

        public T Deserialize<T>(byte[] bytes) where T : new()
        {
            var result = WelvaFen.Internal.BinaryReader.Read<T>(bytes);
            return result;
        }

        public Object Deserialize(byte[] bytes)
        {
            var result = WelvaFen.Internal.BinaryReader.Read(bytes);
            return result;
        }
    }
}
