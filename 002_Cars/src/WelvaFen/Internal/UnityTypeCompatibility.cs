using System;

namespace WelvaFen.Internal
{
    /// <summary>
    /// Type checks the serializer makes, in one place for the engine's runtimes.
    /// </summary>
    internal static class UnityTypeCompatibility
    {
        public static bool IsPrimitive(Type type)
        {
            return type.IsPrimitive;
        }

        public static bool IsGenericType(Type type)
        {
            return type.IsGenericType;
        }
    }
}
