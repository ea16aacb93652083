/*
 * Joins byte arrays into one buffer with a separator after each, and splits such a buffer back
 * into pieces. The separator is a char turned into bytes by BitConverter, so it takes two bytes in
 * the platform's byte order.
 */
namespace IO.DataPersistence {
    using System.Collections.Generic;
    using System.Linq;
    using System;

    /// <summary>
    /// Allows N number of serialized data objects to be aggregated into a 
    /// single file.
    /// </summary>
    public class PersistentDataAggregator {

        public PersistentDataAggregator() {
            DataBank = new List<byte[]>();
        }

        public List<byte[]> DataBank { get; private set; }
        public byte[] Aggregate { get; private set; }

        public void AddObjectData( byte[] data ) {
            // List Contains and Remove compare arrays by reference, so two arrays with equal
            // contents are both kept, and removal needs the same array object.
            if ( !DataBank.Contains( data ) ) {
                DataBank.Add( data );
            }
        }

        public void RemoveObjectData( byte[] data ) {
            if ( DataBank.Contains( data ) ) {
                DataBank.Remove( data );
            }
        }

        public byte[] GetAggregateData( char seperator ) {
            byte[] seperatorBytes = BitConverter.GetBytes( seperator );
            var aggregate = Join( seperatorBytes, DataBank );
            // The result is also kept in Aggregate until the next call.
            Aggregate = aggregate;
            return aggregate;
        }

        public List<byte[]> GetObjectData( char seperator, byte[] data) { 
            byte[] seperatorBytes = BitConverter.GetBytes(seperator);
            return Split( seperatorBytes, data ).ToList();
        }

        private T[] Join<T>( T[] seperator, IEnumerable<T[]> arrays ) {
            List<T[]> arrayList = arrays.ToList();
            if ( arrayList.Count == 0 ) {
                // An empty bank yields an empty array rather than a lone separator.
                return new T[] { };
            }
            int totalSize = arrayList.Sum( x => x.Length );
            // One separator follows every array, including the last; pieces of 3 and 2 bytes with
            // a 2-byte separator give 3+2+2*2 = 9 bytes.
            int numSeperators = arrayList.Count * seperator.Length;
            T[] totalArray = new T[totalSize + numSeperators];
            int copyPosition = 0;
            foreach ( var array in arrayList ) {
                Array.Copy( array, 0, totalArray, copyPosition, array.Length );
                copyPosition += array.Length;
                Array.Copy( seperator, 0, totalArray, copyPosition, seperator.Length );
                copyPosition += seperator.Length;
            }
            return totalArray;
        }

        private IEnumerable<byte[]> Split( byte[] splitByte, byte[] buffer ) {
            var bytes = new List<byte>();

            var i = 0;
            var skip = 0;
            foreach ( var x in buffer ) {
                if ( skip > 0 ) {
                    skip--;
                } else if ( Equals( buffer, splitByte, i ) ) {
                    yield return bytes.ToArray();
                    bytes.Clear();
                    // The rest of the separator is not data.
                    skip = splitByte.Length - 1;
                } else {
                    bytes.Add( x );
                }
                i++;
            }
            // Whatever follows the last detected separator is yielded as a final piece, even when
            // it is empty.
            yield return bytes.ToArray();
        }

        /// <summary>
        /// Copies up to separator-length bytes from index into a zero-filled buffer and compares
        /// that buffer with the separator; copying stops before the source's final byte, and the
        /// rest of the buffer stays zero.
        /// </summary>
        private bool Equals( byte[] source, byte[] separator, int index ) {
            var firstIndex = index;
            var buffer = new byte[separator.Length];

            for ( var j = 0; j < buffer.Length; j++ ) {
                if ( firstIndex >= source.Length - 1 ) {
                    break;
                }
                buffer[j] = source[firstIndex];
                firstIndex++;
            }

            return separator.SequenceEqual( buffer );
        }
    }
}
