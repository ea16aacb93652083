using System.Reflection;

namespace Cars.Utils
{
    public static class ReflectionUtils
    {
        // Public and non-public members, both instance and static.
        public const BindingFlags BINDING_FLAGS_ALL = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        /// <summary>
        /// Every delegate type has a compiler-generated method with this name, so GetMethod can
        /// find it on any delegate.
        /// </summary>
        public const string INVOKE_METHOD = "Invoke";
    }
}
