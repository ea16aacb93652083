/*
 * Splits a byte array into control bytes and the runs of data between them, using one read
 * position that moves forward only. Callers alternate ReadNextControlSequence for a marker with
 * ReadUpToNextControlSequence for the data that follows it, and Peek looks ahead without moving.
 */
namespace WelvaFen.Internal
{
    /// <summary>
    /// Reads a serialized stream as control bytes and the data between them. A data byte in the
    /// control range comes after an Escape byte, which is dropped.
    /// </summary>
    internal class TokenReader
    {
        private readonly byte[] _bytes;
        /// <summary>
        /// Index of the next unread byte. Only the two read methods advance it; Peek leaves it
        /// unchanged.
        /// </summary>
        private int _position;

        public TokenReader(byte[] bytes)
        {
            _bytes = bytes;
        }

        public static bool IsControl(byte b)
        {
            // Escape and IsEnum are the inclusive bounds, so every byte value between them counts
            // as control.
            return b >= (byte)ControlSequence.Escape && b <= (byte)ControlSequence.IsEnum;
        }

        public byte Peek()
        {
            if (_position >= _bytes.Length)
                throw new SytavanBinarySerializationException("Unexpected end of data at {0}", _position);
            return _bytes[_position];
        }

        public ControlSequence ReadNextControlSequence()
        {
            var b = Peek();
            // Escape is rejected here because it only prefixes a data byte and never stands alone
            // as a marker.
            if (!IsControl(b) || b == (byte)ControlSequence.Escape)
                throw new SytavanBinarySerializationException("Expected a control sequence at {0}, found {1}", _position, b);
            _position++;
            return (ControlSequence)b;
        }

        public byte[] ReadUpToNextControlSequence()
        {
            var data = new System.IO.MemoryStream();
            while (_position < _bytes.Length)
            {
                var b = _bytes[_position];
                if (b == (byte)ControlSequence.Escape)
                {
                    // An Escape needs a byte after it, so one in the last position cannot be
                    // completed.
                    if (_position + 1 >= _bytes.Length)
                        throw new SytavanBinarySerializationException("Escape at the end of the data");
                    // The byte after Escape is kept as data whatever its value, even another
                    // Escape or a control byte.
                    data.WriteByte(_bytes[_position + 1]);
                    _position += 2;
                    continue;
                }
                // The control byte is left unread so the next ReadNextControlSequence gets it; a
                // control byte at the start gives an empty array.
                if (IsControl(b))
                    break;
                data.WriteByte(b);
                _position++;
            }
            return data.ToArray();
        }
    }
}
