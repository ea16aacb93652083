/*
 * Serializes an object graph to a stream as control bytes and data bytes. WriteObject emits an
 * object's id and type name, then one Key/Value/ValueComplete group per marked member or
 * dictionary pair. WriteContent chooses how each value is written, and WriteElement turns an
 * object already written into a Reference token. _ids maps objects by identity to their ids and is
 * never cleared, so several Write calls on one writer share ids.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace WelvaFen.Internal
{
    /// <summary>
    /// Writes an object as BinaryReader reads it: each object once with an id and its type name,
    /// then its marked members (or a dictionary's pairs); an object met again is written as a
    /// reference to its id.
    /// </summary>
    internal class BinaryWriter
    {
        /// <summary>
        /// Members are searched public and non-public but instance only, so static members are
        /// never written.
        /// </summary>
        const BindingFlags BindingFlags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        private readonly Stream _stream;
        /// <summary>
        /// The identity comparer gives two distinct objects that compare equal separate ids.
        /// </summary>
        private readonly Dictionary<object, short> _ids = new Dictionary<object, short>(new ReferenceComparer());

        public BinaryWriter(Stream stream)
        {
            _stream = stream;
        }

        public void Write(object obj)
        {
            WriteObject(obj);
        }

        private void Control(ControlSequence cs)
        {
            _stream.WriteByte((byte)cs);
        }

        private void Data(byte[] bytes)
        {
            foreach (var b in bytes)
            {
                // Any data byte the reader treats as a control code is preceded by Escape, so it
                // is read back as data; that byte then takes two bytes in the stream.
                if (TokenReader.IsControl(b))
                    _stream.WriteByte((byte)ControlSequence.Escape);
                _stream.WriteByte(b);
            }
        }

        private void WriteObject(object obj)
        {
            var type = obj.GetType();
            var id = (short)(_ids.Count + 1);
            // The object is recorded before its members are written, so a cycle back to it becomes
            // a Reference instead of endless recursion. Value types are never recorded.
            if (!type.IsValueType)
                _ids[obj] = id;
            Control(ControlSequence.StartOfObject);
            Data(BitConverter.GetBytes(id));
            Control(ControlSequence.TypeInfoStart);
            // The type is written as its full name plus the assembly's simple name, with no
            // version; type Ns.Item in assembly Game gives "Ns.Item, Game".
            Data(Encoding.UTF8.GetBytes(type.FullName + ", " + type.Assembly.GetName().Name));
            var dictionary = obj as IDictionary;
            if (dictionary != null)
            {
                // Key and value types are taken from the dictionary's own generic arguments, so a
                // generic dictionary type is assumed.
                var args = type.GetGenericArguments();
                foreach (DictionaryEntry pair in dictionary)
                {
                    Control(ControlSequence.Key);
                    // Pairs pass isMember as false, so enum keys and values never get the IsEnum
                    // marker.
                    WriteContent(args[0], pair.Key, false);
                    Control(ControlSequence.Value);
                    WriteContent(args[1], pair.Value, false);
                    Control(ControlSequence.ValueComplete);
                }
            }
            else
            {
                foreach (var member in Members(type))
                {
                    Control(ControlSequence.Key);
                    Data(Encoding.UTF8.GetBytes(member.Name));
                    Control(ControlSequence.Value);
                    var property = member as PropertyInfo;
                    var memberType = property != null ? property.PropertyType : ((FieldInfo)member).FieldType;
                    var value = property != null ? property.GetValue(obj, null) : ((FieldInfo)member).GetValue(obj);
                    WriteContent(memberType, value, true);
                    Control(ControlSequence.ValueComplete);
                }
            }
            Control(ControlSequence.EndOfObject);
        }

        private static IEnumerable<MemberInfo> Members(Type type)
        {
            // Properties come first, then fields, keeping only members that carry the serializable
            // marker attribute.
            return type.GetProperties(BindingFlags).Cast<MemberInfo>().Concat(type.GetFields(BindingFlags))
                .Where(m => m.IsDefined(typeof(SytavanBinarySerializableAttribute), true));
        }

        /// <summary>A member's value, or a dictionary's key or value.</summary>
        private void WriteContent(Type declared, object value, bool isMember)
        {
            if (value == null)
            {
                // Null is written as the plain text null, with no control code before it.
                Data(Encoding.UTF8.GetBytes("null"));
                return;
            }
            var type = value.GetType();
            // Enums are marked and written by name only when they are member values; a member
            // holding Red gives IsEnum, then "Red".
            if (type.IsEnum && isMember)
            {
                Control(ControlSequence.IsEnum);
                Data(Encoding.UTF8.GetBytes(value.ToString()));
            }
            else if (UnityTypeCompatibility.IsPrimitive(type) || value is string)
            {
                Data(Primitive(value));
            }
            else if (value is IList && !(value is IDictionary))
            {
                // Lists and arrays that are not dictionaries become ArrayStart, then each element
                // followed by ArrayValueEnd, then ArrayEnd.
                Control(ControlSequence.ArrayStart);
                foreach (var item in (IList)value)
                {
                    WriteElement(item);
                    Control(ControlSequence.ArrayValueEnd);
                }
                Control(ControlSequence.ArrayEnd);
            }
            else
            {
                // Anything else, such as a nested object, goes through WriteElement, so an object
                // met again becomes a reference.
                WriteElement(value);
            }
        }

        private void WriteElement(object item)
        {
            short id;
            if (item == null)
                Data(Encoding.UTF8.GetBytes("null"));
            else if (UnityTypeCompatibility.IsPrimitive(item.GetType()) || item is string)
                Data(Primitive(item));
            else if (_ids.TryGetValue(item, out id))
            {
                // An object this writer has already written is emitted as Reference plus its
                // two-byte id, not written out again.
                Control(ControlSequence.Reference);
                Data(BitConverter.GetBytes(id));
            }
            else
                WriteObject(item);
        }

        /// <summary>
        /// BitConverter supplies the bytes, so they follow the machine's byte order. A byte is
        /// written as itself, and strings as UTF-8 with no length prefix.
        /// </summary>
        private static byte[] Primitive(object value)
        {
            if (value is string) return Encoding.UTF8.GetBytes((string)value);
            if (value is bool) return BitConverter.GetBytes((bool)value);
            if (value is byte) return new[] { (byte)value };
            if (value is short) return BitConverter.GetBytes((short)value);
            if (value is ushort) return BitConverter.GetBytes((ushort)value);
            if (value is int) return BitConverter.GetBytes((int)value);
            if (value is uint) return BitConverter.GetBytes((uint)value);
            if (value is long) return BitConverter.GetBytes((long)value);
            if (value is float) return BitConverter.GetBytes((float)value);
            if (value is double) return BitConverter.GetBytes((double)value);
            if (value is char) return BitConverter.GetBytes((char)value);
            throw new SytavanBinarySerializationException("Cannot serialize primitive of type: " + value.GetType());
        }

        private sealed class ReferenceComparer : IEqualityComparer<object>
        {
            public new bool Equals(object x, object y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(object obj)
            {
                // The identity hash code, matching ReferenceEquals; any GetHashCode override on
                // the object is ignored.
                return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
            }
        }
    }
}
