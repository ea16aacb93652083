using System;

namespace WelvaFen
{
    /// <summary>
    /// Marks a class the binary serializer can write, and each of its properties and fields that
    /// are written; members without it are left out.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class SytavanBinarySerializableAttribute : Attribute
    {
    }

    public class SytavanBinarySerializationException : Exception
    {
        public SytavanBinarySerializationException(string message) : base(message)
        {
        }

        public SytavanBinarySerializationException(string format, params object[] args) : base(string.Format(format, args))
        {
        }
    }
}
